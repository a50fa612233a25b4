using System;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Gives the views before and after a change, either the current view or the set of
    /// available views.
    /// </summary>
    public class ViewChangedEventArgs : EventArgs
    {
        public ViewChangedEventArgs(Views oldView, Views newView)
        {
            this.OldView = oldView;
            this.NewView = newView;
        }

        public Views OldView { get; private set; }

        public Views NewView { get; private set; }
    }

    /// <summary>
    /// Raised when the report viewer context becomes initialized or is reset.
    /// </summary>
    public class ContextStateChangedEventArgs : EventArgs
    {
        public ContextStateChangedEventArgs(bool isInitialized)
        {
            this.IsInitialized = isInitialized;
        }

        public bool IsInitialized { get; private set; }
    }

    /// <summary>
    /// Raised when the shown report is added to or removed from the favorites.
    /// </summary>
    public class FavoriteStateChangedEventArgs : EventArgs
    {
        public FavoriteStateChangedEventArgs(bool isFavorite)
        {
            this.IsFavorite = isFavorite;
        }

        public bool IsFavorite { get; private set; }
    }

    /// <summary>
    /// The actions loaded for the one selected row, and the entity the row stands for.
    /// </summary>
    public class RowActionsEventArgs : EventArgs
    {
        public RowActionsEventArgs(ActionHeader[] actionHeaders, string entityTypeName, string entityId)
        {
            this.ActionHeaders = actionHeaders;
            this.EntityTypeName = entityTypeName;
            this.EntityId = entityId;
        }

        public ActionHeader[] ActionHeaders { get; private set; }

        public string EntityTypeName { get; private set; }

        public string EntityId { get; private set; }
    }

    /// <summary>
    /// The group actions loaded for several selected rows.
    /// </summary>
    public class RowsActionsEventArgs : EventArgs
    {
        public RowsActionsEventArgs(GroupAction[] actions)
        {
            this.Actions = actions ?? new GroupAction[0];
        }

        public GroupAction[] Actions { get; private set; }
    }
}

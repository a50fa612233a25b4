using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;

namespace Welnotec.Components.Page
{
    /// <summary>
    /// Page part that shows one action button per action of an entity: the single-entity actions of
    /// GetActions and the multi-entity actions of GetGroupActions. A subclass says which entity the
    /// actions belong to and calls InitializePart whenever they change; the buttons run the actions.
    /// </summary>
    public abstract class ActionsBar : SilverPart
    {
        protected string folderId;
        private readonly WrapPanel panel = new WrapPanel();

        protected ActionsBar()
        {
            this.Content = panel;
        }

        /// <summary>At run time the buttons act in the folder of the page the bar sits on.</summary>
        public override void Initialize()
        {
            base.Initialize();
            if (IsInDesignMode)
                return;
            PageContext pageContext = this.GetProvidedStuff<PageContext>();
            if (pageContext != null)
                folderId = pageContext.FolderId;
        }

        protected abstract string EntityTypeName { get; }

        protected abstract string EntityId { get; }

        protected abstract IEnumerable<ActionHeader> GetActions(string entityId);

        protected abstract GroupAction[] GetGroupActions();

        /// <summary>Rebuilds the buttons on the UI thread from the current actions; folderId goes with each button.</summary>
        protected void InitializePart(string folderId)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(() => InitializePart(folderId));
                return;
            }
            this.folderId = folderId;
            panel.Children.Clear();
            IEnumerable<BaseActionTypeWrapper> actions = (GetActions(EntityId) ?? new ActionHeader[0]).Where(a => a != null)
                .Select(a => new BaseActionTypeWrapper(a))
                .Concat((GetGroupActions() ?? new GroupAction[0]).Where(g => g != null).Select(g => new BaseActionTypeWrapper(g)));
            foreach (BaseActionTypeWrapper action in actions.OrderBy(a => a.SortIndex))
            {
                panel.Children.Add(new ActionButton
                {
                    Info = new ActionButtonInfo
                    {
                        Actions = new[] { action },
                        EntityTypeName = EntityTypeName,
                        EntityId = EntityId,
                        FolderId = folderId,
                        Label = action.Label,
                        SortIndex = action.SortIndex
                    }
                });
            }
        }
    }
}

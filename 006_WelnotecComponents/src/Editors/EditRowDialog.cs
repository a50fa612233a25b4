/*
 * Dialog that edits one grid row in a property editor limited to named columns, then reports the
 * row back. The constructor builds the editor and starts InitializeContent. That method wraps the
 * row in a context provider filtered by FilterNodes and hooks OnAfterEditComplete, which passes
 * the row to updateRow once the edit is confirmed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.XamlConverters;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;
using Welnotec.Components.Editors;
using Welnotec.Controls;
using NorbeTix.UI;

namespace Welnotec.Components.Editors
{
    public class EditRowDialog : SilverChildWindow
    {
        Action<object> updateRow;
        object row;
        ContextEditor editor;
        string[] allowedColumns;

        public EditRowDialog(Action<object> updateRow, object row, string[] allowedColumns)
        {
            if (row == null) throw new ArgumentNullException("row");
            // updateRow may be null; the dialog still edits the row, but no callback is notified.
            if (allowedColumns == null) throw new ArgumentNullException("allowedColumns");

            this.row = row;
            this.updateRow = updateRow;
            this.allowedColumns = allowedColumns;
            this.editor = new ContextEditor
            {
                ShowOkCancelButtons = true,
                HideFirstLevel = true,
                EditorType = PropertyEditorType.SimpleProperties,
                AcceptedEditType = EditCompleteType.Complete
            };

            Content = editor;
            CanResize = true;

            SilverDispatcher.StartSafeThread(InitializeContent);
        }

        private void InitializeContent()
        {
            // DynamicObject rows get a DynamicObjectContextProvider; any other object is read
            // through reflection.
            IContextProvider provider = !(row is DynamicObject) ?
                (IContextProvider)new ReflectionContextProvider(row) :
                new DynamicObjectContextProvider((DynamicObject)row);

            FilteredContextProvider filteredProvider = new FilteredContextProvider(FilterNodes, provider, true);
            
            filteredProvider.AfterEditComplete += OnAfterEditComplete;
            SilverDispatcher.Send<KnownContextBuilder>(editor.SetContextBuilder, new KnownContextBuilder(filteredProvider));
        }

        private bool FilterNodes(IContextProvider provider, string[] path)
        {
            bool showProperty = true;
            // In a dynamic object, only allow editing of depth of at most one
            // this means no editing of arrays or objects
            
            if (path.Length > (row is DynamicObject ? 1 : 0))
            {
                showProperty = allowedColumns.Contains(path[path.Length - 1]);
            }
            return showProperty;
        }

        private void OnAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Only a completed edit, not a cancel, triggers the callback, which receives the row
            // reference given to the constructor.
            if (args.Result == EditCompleteType.Complete && updateRow != null)
                SilverDispatcher.Send(updateRow, row);
        }
    }

}

/*
 * Child window around a ContextEditor whose builder is picked when ContextID is assigned. When
 * showComplexTypeEditor is true it gets a SubContextBuilder over Provider, propertyPath and
 * propertyIndex; otherwise it gets a RemoteContextBuilder for the assigned id. Because the setter
 * reads those public fields, they must be set before ContextID. When the editor raises
 * ContextCreated it is shown in its own window titled with Title, and Escape closes this dialog.
 */
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using System.Windows;
using System.Windows.Input;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Controls;

namespace Welnotec.Host.Actions.UI
{
    public class MergeEditorPropertyEditor : SilverChildWindow
    {
        public readonly ContextEditor editor = new ContextEditor() { EditorType = PropertyEditorType.Standard };
        private string contexId;
        public RemoteContextProvider Provider;
        public int propertyIndex;
        public bool showComplexTypeEditor;
        public string[] propertyPath;
        public string Title = string.Empty;
        public MergeEditorPropertyEditor()
        {
            this.Loaded += OnDialogLoaded;
            CanResize = true;
            this.editor.ContextCreated += OnContextCreated;
        }
        void OnContextCreated(object sender, ContextCreatedEventArgs args)
        {
            editor.DefaultWindowSize = new Size(500, 400);
            editor.ShowInWindow(Title);
        }
        void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
            editor.Focus();
        }
        public string ContextID
        {
            get
            {
                return contexId;
            }
            set
            {
                // In the complex-type branch the id is only stored; the builder does not receive
                // it.
                contexId = value;
                DefaultWindowSize = new Size(200, 300);
                if (showComplexTypeEditor)
                {
                    editor.SetContextBuilder(new SubContextBuilder(Provider, propertyPath, this.propertyIndex));
                }
                else
                {
                    editor.SetContextBuilder(new RemoteContextBuilder(value));
                }
            }
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Every key-up not handled by the base class is marked handled here, whether or not it
            // was Escape.
            if (!e.Handled)
            {
                if (e.Key == Key.Escape)
                {
                    Close();
                }
                e.Handled = true;
            }
        }
    }
}

/*
 * Supplies a property editor sidebar item, named by the given label or PROPERTIES when the label
 * is blank. The ContextEditor is created on first GetView or ContextEditor access, configured
 * without OK/Cancel buttons, and handed once to the creation callback, while its dirty
 * notifications are forwarded to the other callback.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;

namespace Welnotec.Designers.Common.Sidebar
{
    public class SidebarPropertyEditor : SidebarItem, IContextEditorProvider
    {
        public const string SidebarName = "PROPERTIES";

        private ContextEditor view = null;
        private Action editContextGotDirtyCallback = null;
        private Action<ContextEditor> contextEditorCreated = null;

        public SidebarPropertyEditor( Action editContextGotDirtyCallback, Action<ContextEditor> contextEditorCreated, string label )
            : base( string.IsNullOrWhiteSpace( label ) ? SidebarName : label )
        {
            this.editContextGotDirtyCallback = editContextGotDirtyCallback;
            this.contextEditorCreated = contextEditorCreated;
        }

        public override FrameworkElement GetView()
        {
            if ( view == null )
            {
                view = new ContextEditor();
                view.Margin = new Thickness( 5 );
                ThemeManager.SetFlavour( view, Background.Static );
                view.ShowOkCancelButtons = false;
                view.WrapContextProvider = true;

                view.EditedContextGotDirty += OnEditedContextGotDirty;
                // Runs only inside the null check, so the callback sees each editor once, after
                // its settings and dirty handler are in place.
                if ( contextEditorCreated != null )
                    contextEditorCreated( view );
            }
            return view;
        }

        private void OnEditedContextGotDirty( object sender, EventArgs e )
        {
            if ( editContextGotDirtyCallback != null )
                editContextGotDirtyCallback();
        }

        public ContextEditor ContextEditor
        {
            get
            {
                GetView();
                return view;
            }
        }

        protected override void Dispose( bool isDisposing )
        {
            base.Dispose( isDisposing );
            // view is null when GetView was never called; on explicit disposal the editor's
            // context builder is cleared.
            if ( isDisposing && view != null )
                view.SetContextBuilder( (ContextBuilder)null );
        }
    }
}

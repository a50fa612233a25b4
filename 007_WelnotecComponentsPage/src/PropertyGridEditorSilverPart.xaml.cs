/*
 * Hosts a context editor that, at Runtime or Preview, is bound to the context provider registered
 * for the part's folder. InitializePart disables input in Design state and otherwise calls
 * IntializePropertyGridEditorPart. That method moves itself onto a worker thread to read cached
 * folder view data, then returns to the UI thread to give contextEditor a RemoteContextBuilder.
 */
namespace Welnotec.Components.Page
{
    using DecisionsFramework.SL;
    using System;
    using System.Windows.Controls;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Core.FormDesignerModel;
    using NorbeTix.UI.Forms;
    using NorbeTix.UI.LocalServices;
    using Welnotec.Components;

    public partial class PropertyGridEditorSilverPart : SilverPart
    {
        public PropertyGridEditorSilverPart()
        {
            this.InitializeComponent();
        }
        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);

            // States other than the three listed match no case and leave the part untouched.
            switch (this.EnvironmentState)
            {
                case SilverEnvironmentState.Design:
                    this.LayoutRoot.IsHitTestVisible = false;
                    break;
                case SilverEnvironmentState.Runtime:
                case SilverEnvironmentState.Preview:
                    this.IntializePropertyGridEditorPart();
                    break;
            }
        }

        private void IntializePropertyGridEditorPart()
        {
            // On the UI thread the method re-enters itself on a worker thread, so the cache lookup
            // below never runs on the UI thread.
            if (SilverDispatcher.IsOnUIThread)
                SilverDispatcher.StartThread(this.IntializePropertyGridEditorPart);
            else
            {

                // Without a context no folder is known, and the editor stays unbound.
                if (this.Context == null)
                    return;

                var data = LocalServicesHelper.CachingService.GetFolderViewData(this.Context.FolderId);
                // Missing folder data or a blank ContextProviderID throws on the worker thread
                // instead of binding a builder.
                if (data == null)
                    throw new Exception("Folder View Data not found");
                if (string.IsNullOrEmpty(data.ContextProviderID))
                    throw new Exception("Context Provider Id not found");
                // Send hands the binding to the UI thread because contextEditor is a UI element
                // and this code runs on a worker thread.
                SilverDispatcher.Send(() => this.contextEditor.SetContextBuilder(new RemoteContextBuilder(data.ContextProviderID, false)));

            }
        }
    }

}

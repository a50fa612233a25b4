/*
 * Edits a property that holds an element registration id through a selector control built in
 * Initialize from the node's editor configuration. A selection writes the chosen id to the
 * property, and ReadValue pushes the stored id back into the selector. The current designer folder
 * is handed to the selector both at Initialize and again when the control loads. Root and shared
 * folder ids can arrive later from a background lookup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using DecisionsFramework;
using DecisionsFramework.Utilities;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Properties;
using NorbeTix;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI;

namespace Welnotec.Editors
{
	public class ElementRegistrationPicker : NorbeTix.UI.Controls.PropertyGrid.EditorBase
	{
        /// <summary>
        /// Null until Initialize runs; subclasses assign their own.
        /// </summary>
        protected Welnotec.Editors.Controls.ElementRegistrationSelector selector;
		public ElementRegistrationPicker()
		{
            this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            // Loaded repeats the folder assignment made in Initialize, using the context as it is
            // found at load time.
            this.Loaded += new RoutedEventHandler(OnLoaded);
		}

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can arrive with no selector if Initialize has not run.
            if (selector != null)
            {
                NorbeTix.UI.Contexts.ISilverContext ctx = this.GetProvidedStuff<NorbeTix.UI.Contexts.ISilverContext>();
                if (ctx != null && ctx.DesignerInformation != null)
                    selector.CurrentFolderId = ctx.DesignerInformation.FolderId;
            }
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get
            {
                return PropertyEditorLabelPlacement.Left;
            }
        }

        public override void ReadValue ()
        {
            // A first read is one where the selector has no id yet; only then is its own
            // Initialize called, after the id is set, so it starts from the stored value.
            bool isFirstLoad = selector.ElementId == null;

            // Writes the stored id even when it is null.
            this.selector.ElementId = GetValue<String>();

            if (isFirstLoad) 
                this.selector.Initialize();
        }

        /// <summary>
        /// Lets subclasses that replace Initialize reach EditorBase.Initialize without running this
        /// class's version.
        /// </summary>
        protected void CallBaseInitialize (IContextProvider provider, PropertyNodeInformation context)
        {
            base.Initialize(provider, context);
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            var elementTypes = provider.GetEditorConfigurationValue<ElementType[]>(context.NodePath, "ElementTypes");
            var query = provider.GetEditorConfigurationValue<BaseElementRegistrationFilter>(context.NodePath, "Filter");
            var getfrom = provider.GetEditorConfigurationValue<GetElementRegistrationFrom>(context.NodePath, "FolderFrom");
            var createDialog = provider.GetEditorConfigurationValue<Boolean>(context.NodePath, "CanViewCreateLink");
            var behavior = provider.GetEditorConfigurationValue<String>(context.NodePath, "ElementRegistrationBehavior");
            var createFolder = provider.GetEditorConfigurationValue<String>(context.NodePath, "FolderToCreateElementRegistration");
            var rootFolderId = provider.GetEditorConfigurationValue<String>(context.NodePath, "RootFolderId");
            var rootFolder = provider.GetEditorConfigurationValue<SystemFolder?>(context.NodePath, "RootFolder");
            var showShared = provider.GetEditorConfigurationValue<Boolean>(context.NodePath, "ShowShared");
            selector = new Welnotec.Editors.Controls.ElementRegistrationSelector()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ElementRegistrationTypes = elementTypes,
                FolderFrom = getfrom,
                Query = query,
                MakeSameWidth = true,
                DialogWidth = 250,
                CanViewCreateLink = createDialog,
                ElementRegistrationBehavior = behavior,
                FolderToCreateElementRegistration = createFolder,
                RootFolderId = rootFolderId
            };
            // A system folder root and the shared folder are known by id on the server only; they
            // are looked up off the UI thread; if that fails the tree keeps the current folder.
            if ((string.IsNullOrWhiteSpace(rootFolderId) && rootFolder.HasValue) || showShared)
            {
                // Captures this selector so the callback updates the one built here.
                var target = selector;
                DecisionsFramework.SL.SilverDispatcher.StartSafeThread(() =>
                {
                    // An explicit RootFolderId wins; otherwise the configured system folder's id
                    // is fetched, e.g. RootFolder set with a blank RootFolderId gives the fetched
                    // id.
                    string rootId = string.IsNullOrWhiteSpace(rootFolderId) && rootFolder.HasValue
                        ? SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, rootFolder.Value) : rootFolderId;
                    // Without ShowShared the shared id stays null.
                    string sharedId = showShared ? SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, SystemFolder.Shared) : null;
                    // Send hands the assignment back to the dispatcher thread that owns the
                    // selector.
                    DecisionsFramework.SL.SilverDispatcher.Send(() => { target.RootFolderId = rootId; target.SharedFolderId = sharedId; });
                });
            }
            selector.SelectedElementChanged += (object sender, Controls.ElementSelectedArgs e) =>
            {
                // Only the registration id from the event args is stored, not its name.
                this.SetValue(e.ElementRegistrationId);
            };
            NorbeTix.UI.Contexts.ISilverContext ctx = this.GetProvidedStuff<NorbeTix.UI.Contexts.ISilverContext>();
            if (ctx != null && ctx.DesignerInformation != null)
                selector.CurrentFolderId = ctx.DesignerInformation.FolderId;
            this.Content = selector;
            // base.Initialize runs last, after the selector exists and is the Content.
            base.Initialize(provider, context);
        }
    }
}

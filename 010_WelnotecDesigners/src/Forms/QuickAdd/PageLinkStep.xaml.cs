/*
 * Page quick-add support for links and for the root menu. PageLinkStep lets the user either type a
 * URL or pick a folder from a tree, keeps IsValid and HasNextStep in step with those controls, and
 * on Submit turns the choice into a LinkCreationInfo. It then moves to a RadioButtonListStep
 * offering five ways to place the link. CreateButton maps a LinkCreationInfo to a NavigateToFolder
 * or OpenURL button carrying the chosen button type. PageQuickAddHandler exposes a lazily created
 * PageQuickAddRootItem whose sub-items each wrap a step type, and PageQuickAddItem builds that
 * step through reflection on first request and then reuses it.
 */
using System;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Components.Page;
using Welnotec.Components.Page.ActionButtons;
using Welnotec.Components.Page.Components;
using DecisionsFramework.ServiceLayer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls.Timber;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Welnotec.Controls.Editors;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Forms.QuickAdd
{
	using Welnotec.Components.Page.ActionButtons;
	using Welnotec.Components.Page.Components;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Ink;
	using System.Windows.Media.Animation;
	using DecisionsFramework.Design.Form;
	
	
	public partial class PageLinkStep : QuickAddContentStepBase
	{
		
		private FormQuickAddContext context;
		
		public PageLinkStep(FormQuickAddContext context)
		{
            if (context == null)
                throw new ArgumentNullException("context");

            this.context = context;

			InitializeComponent();

            // Only Checked is handled. In a radio group, checking the other button raises its own
            // Checked, so UpdateIsValid still runs on every switch.
            this.rbPickFolder.Checked += this.OnPickFolderChecked;
            this.rbUrl.Checked += this.OnUrlRadioChecked;
            this.txtUrl.TextChanged += this.OnUrlTextChanged;

            this.treeFolder.SelectedNodeChanged += this.OnTreeFolderSelectedNodeChanged;

            // Sets the initial state from whichever radio button the markup leaves checked, if
            // any.
            this.UpdateIsValid();
		}
		
		private void OnUrlTextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateIsValid();
        }

        private void OnTreeFolderSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            this.UpdateIsValid();
        }

        private void OnUrlRadioChecked(object sender, RoutedEventArgs e)
        {
            this.UpdateIsValid();
        }

        private void OnPickFolderChecked(object sender, RoutedEventArgs e)
        {
            // The folder tree gets its root only the first time the folder option is checked, so
            // nothing is set up on it while only the URL option is used. Later checks keep the
            // existing root and selection.
            if (this.treeFolder.RootModelNode == null)
            {
                // Instantiate the root node
                this.treeFolder.RootModelNode = new FolderTreeNode(null);
            }

            this.UpdateIsValid();
        }

        private void UpdateIsValid()
        {
            // URL mode needs non-blank text, and folder mode needs a selected node whose data is a
            // FolderTreeNode. With neither option checked, the step is invalid and offers no next
            // step.
            if (this.rbUrl.IsChecked.GetValueOrDefault() && this.rbUrl.IsChecked.HasValue)
            {
                this.IsValid = ! string.IsNullOrWhiteSpace(this.txtUrl.Text);
                this.HasNextStep = true;
            }
            else if (this.rbPickFolder.IsChecked.GetValueOrDefault() && this.rbPickFolder.IsChecked.HasValue)
            {
                // A selected node carrying any other kind of data counts as no selection.
                var reportTreeNode = this.treeFolder.SelectedNode == null ? null : (this.treeFolder.SelectedNode.NodeData as FolderTreeNode);
                this.IsValid = ! (reportTreeNode == null);
                this.HasNextStep = true;
            }
            else
            {
                this.IsValid = false;
                this.HasNextStep = false;
            }
        }

        public override void Submit(string button)
        {
            LinkCreationInfo creationInfo = null;

            // Mirrors UpdateIsValid, but a folder node must also carry a non-null Folder. If
            // creationInfo stays null, for example for a whitespace-only URL or a node without a
            // Folder, Submit does nothing.
            if (this.rbUrl.IsChecked.GetValueOrDefault() && this.rbUrl.IsChecked.HasValue)
            {
                var trim = this.txtUrl.Text;
                if (! string.IsNullOrWhiteSpace(trim))
                {
                    creationInfo = new LinkCreationInfo(trim);
                }
            }
            else if (this.rbPickFolder.IsChecked.GetValueOrDefault() && this.rbPickFolder.IsChecked.HasValue)
            {
                var reportTreeNode = this.treeFolder.SelectedNode == null ? null : this.treeFolder.SelectedNode.NodeData as FolderTreeNode;
                if (reportTreeNode != null && reportTreeNode.Folder != null)
                {
                    creationInfo = new LinkCreationInfo(reportTreeNode.Folder);
                }
            }

            // Both constructors set ButtonType to Image, and each menu choice gets a copy with its
            // own button type; for example, "As Secondary Button" carries SecondaryActionButton.
            // The four text choices pass CreateButton along with that copy. "As Image" instead
            // calls CreateButton right away with the Image type and hands the resulting button to
            // an ImagePickerStep.
            if (creationInfo != null)
            {
                this.InvokeMoveNext(
                    new RadioButtonListStep(
                        this.context,
                        new PageAddKnownItem<LinkCreationInfo>("As Primary Button", this.CreateButton, new LinkCreationInfo(creationInfo, ButtonType.PrimaryActionButton)),
                        new PageAddKnownItem<LinkCreationInfo>("As Secondary Button", this.CreateButton, new LinkCreationInfo(creationInfo, ButtonType.SecondaryActionButton)),
                        new PageAddKnownItem<LinkCreationInfo>("As Button", this.CreateButton, new LinkCreationInfo(creationInfo, ButtonType.Button)),
                        new PageQuickAddItem<ImagePickerStep>("As Image", new ImagePickerStep(new ConfigurableButtonImageUpdater(this.CreateButton(creationInfo) as ConfigurableButton), this.context)),
                        new PageAddKnownItem<LinkCreationInfo>("As Link", this.CreateButton, new LinkCreationInfo(creationInfo, ButtonType.Link))));
            }
        }

        /// <summary>
        /// Chooses the button class from the link target: a folder becomes a NavigateToFolder with
        /// its id, and a URL becomes an OpenURL.
        /// </summary>
        private ISilverFormComponent CreateButton(LinkCreationInfo info)
        {
            // Both branches assign, so button is never null when its type is set below. A folder
            // link needs a non-null Folder, which Submit checks before building a folder info.
            ConfigurableButton button = null;

            if (info.IsLinkToFolder)
            {
                button = new NavigateToFolder
                {
                    Folder = info.Folder.FolderID
                };
            }
            else
            {
                button = new OpenURL
                {
                    Url = info.Url
                };
            }

            button.SelectedButtonType = info.ButtonType;
            return button;
        }
	}

    /// <summary>
    /// Target of a link, either a folder or a URL, plus the button type to create it as. Folder
    /// links carry an empty Url, and URL links carry a null Folder.
    /// </summary>
    public sealed class LinkCreationInfo
    {
        public bool IsLinkToFolder { get; private set; }

        public DecisionsFramework.ServiceLayer.Services.Folder.Folder Folder { get; private set; }

        public string Url { get; private set; }

        public ButtonType ButtonType { get; set; }

        public LinkCreationInfo(Folder folder)
        {
            this.IsLinkToFolder = true;
            this.Folder = folder;
            this.Url = string.Empty;
            this.ButtonType = ButtonType.Image;
        }

        public LinkCreationInfo(string url)
        {
            this.IsLinkToFolder = false;
            this.Folder = null;
            this.Url = url;
            this.ButtonType = ButtonType.Image;
        }

        /// <summary>
        /// Copies the target of an existing info and replaces only the button type.
        /// </summary>
        public LinkCreationInfo(LinkCreationInfo info, ButtonType type)
        {
            this.IsLinkToFolder = info.IsLinkToFolder;
            this.Folder = info.Folder;
            this.Url = info.Url;
            this.ButtonType = type;
        }
    }

    public class PageQuickAddHandler : IFormQuickAddHandler
    {
        /// <summary>
        /// Created on the first read of RootQuickAddItem and returned on every later read.
        /// </summary>
        private PageQuickAddRootItem root = null;
        public IFormQuickAddItem RootQuickAddItem
        {
            get
            {
                if (this.root == null)
                {
                    this.root = new PageQuickAddRootItem();
                }

                return this.root;
            }
        }
    }

    public class PageQuickAddItem<T> : QuickAddSyncItemBase, IFormQuickAddWizardItem
        where T : class, IMiniWizardStep
    {
        private Type controlType;
        private T step;
        /// <summary>
        /// A step passed in here is returned as is; otherwise GetStep creates one.
        /// </summary>
        public PageQuickAddItem(string label, T step = null)
            : base(label)
        {
            this.step = step;
        }

        public IMiniWizardStep GetStep(FormQuickAddContext context)
        {
            if (this.step != null)
                return this.step;

            // Looks for a public constructor taking only a FormQuickAddContext, as PageLinkStep
            // and PageReportStep have. If T has none, step stays null and null is returned. Once a
            // step is created it is cached, and the context passed to later calls is ignored.
            var constructor = typeof(T).GetConstructor(new Type[] { typeof(FormQuickAddContext) });

            if (constructor != null)
            {
                this.step = (T)constructor.Invoke(new object[] { context });
            }

            return this.step;
        }
    }

    public class PageQuickAddRootItem : QuickAddSyncItemBase
    {
        public PageQuickAddRootItem()
            : base("")
        {
        }

        public override IFormQuickAddItem[] SubItems
        {
            get
            {
                // A new array of new items is built on each read, so steps cached by the items
                // from one read are not shared with items from another read.
                return new IFormQuickAddItem[] { 
                    new PageQuickAddItem<PageReportStep>("Report Element"),
                    new PageQuickAddItem<PageActionStep>("Action"),
                    new PageQuickAddItem<ImagePickerStep>("Image"),
                    new PageQuickAddItem<PageTextInputStep>("Text"),
                    new PageQuickAddItem<PageLinkStep>("Link"),
                    new PageQuickAddItem<PageToolBoxTreeItem>("Other")
                };
            }
        }
    }
}

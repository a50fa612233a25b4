/*
 * Wizard step that shows the "Actions" toolbox category for pages and turns the chosen toolbox
 * entry into a form component. Image-type configurable buttons go on to ImagePickerStep so they
 * get an image before being added. Otherwise, Advanced opens AdvancedStep and any other button
 * adds the component and completes.
 */
namespace Welnotec.Designers.Forms.QuickAdd
{
	using NorbeTix.UI.Controls.MiniWizard;
	using NorbeTix.UI.Core.FormDesignerModel;
	using NorbeTix.UI.Forms;
	using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
	using Welnotec.Components.Page.Components;
	using Welnotec.Designers.Forms.Toolbox;
	using System.Windows;

    public class PageActionStep : TreeStepBase
    {
        public PageActionStep(FormQuickAddContext context)
            : base(context)
        {
            this.Tree.RootModelNode = new ToolboxCategoryNode(
                category: "",
                path: new string[] { "Actions" },
                currentFolderId: null,
                elementType: ElementType.Page.ToString(),
                filter: null);
        }

        /// <summary>
        /// Replaces the base handling without calling it. Advanced is always offered, there is
        /// never a next step, and only ToolboxNode selections are valid.
        /// </summary>
        protected override void OnSelectedNodeChanged(object sender, NorbeTix.UI.Controls.Timber.SilverTreeNodeEventArgs args)
        {
            this.HasAdvancedButton = true;
            this.HasNextStep = false;
            this.IsValid = args.NodeModel is ToolboxNode;
        }

        public override void Submit(string button)
        {
            ToolboxNode node = (this.Tree.SelectedNode == null) ? null : (this.Tree.SelectedNode.NodeData as ToolboxNode);
            if (node != null)
            {
                // A created element that is not an ISilverFormComponent is dropped, and the step
                // does not complete.
                FrameworkElement component = node.CreateElement(Context.SilverContext);
                if (component is ISilverFormComponent)
                {
                    // This check comes before the Advanced check, so pressing Advanced on an image
                    // button still leads to the image picker.
                    if (component is ConfigurableButton && ((ConfigurableButton)component).SelectedButtonType == ButtonType.Image)
                    {
                        // This is an image button that needs its image
                        this.InvokeMoveNext(new ImagePickerStep(new ConfigurableButtonImageUpdater((ConfigurableButton)component), this.Context));
                    }
                    else if (button == "Advanced")
                        this.InvokeMoveNext(new AdvancedStep(this.Context, (ISilverFormComponent)component));
                    else
                    {                        
                        // A double-click on the tree submits "Next" through TreeStepBase, which
                        // also ends up here.
                        AddComponent(button, Context, (ISilverFormComponent)component);
                        InvokeCompleted(button);
                    }
                }

            }
        }
    }
}

/*
 * Shows the form designer's toolbox as a tree and adds the selected tool's element to the form.
 * The step becomes valid only when a toolbox node is selected. On submit, that node creates the
 * element, which is passed to the context's add action and completes the wizard.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.Utilities;
using Welnotec.Designers.Forms.Toolbox;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class PageToolBoxTreeItem : TreeStepBase
	{
		public PageToolBoxTreeItem(FormQuickAddContext context)
			: base(context)
		{
			// The tree is filled only when the context belongs to a form designer. In any other
			// context it stays empty and the step can never become valid.
			var fd = context.SilverContext as FormDesigner;
			if (fd != null)
				Tree.RootModelNode = fd.GetToolboxModel();

			IsValid = false;
			HasNextStep = false;
		}

		protected override void OnSelectedNodeChanged(Object sender, SilverTreeNodeEventArgs args)
		{
			var info = args.NodeModel as ISilverFormToolboxNode;
			// Folder-like nodes that are not toolbox nodes leave the step invalid, so only a real
			// tool can be submitted.
			IsValid = (info != null);
			HasAdvancedButton = IsValid;
		}

		public override void Submit(string button)
		{
			var ctxWrap = new FormQuickAddContextWrapper(this.Context, button, this);
			var info = Tree.SelectedNode == null ? null : Tree.SelectedNode.NodeData as ISilverFormToolboxNode;

			if (info != null)
			{
				try
				{
					var component = info.CreateElement(ctxWrap.SilverContext);
					// Completion happens only when the element is a form component and an add
					// action exists. Otherwise the step simply stays open.
					if (component is ISilverFormComponent && ctxWrap.AddComponentAction != null)
					{
						ctxWrap.AddComponentAction((ISilverFormComponent)component);
						InvokeCompleted(button);
					}
				}
				catch (Exception ex)
				{
					// Errors from creating the element are shown in a popup rather than closing
					// the wizard.
					SilverErrorPopup.ShowException("Error creating element", string.Empty, ex);
				}
			}
		}
	}
}

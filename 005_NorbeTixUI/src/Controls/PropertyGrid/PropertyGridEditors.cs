using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// Editor of a property holding an object: a button that asks the host (ContextPopup) to
	/// edit the object's own context, the property's sub-context, in a popup.
	/// </summary>
	public class PropertyGridEditor : EditorBase
	{
		private readonly Button editButton = new Button { Content = "Edit...", HorizontalAlignment = HorizontalAlignment.Left };

		public PropertyGridEditor()
		{
			this.Content = this.editButton;
			this.editButton.Click += (s, e) =>
			{
				if (this.context != null)
					this.OnContextPopup(new SubContextBuilder(this.context.ContextProvider, this.context.PropertyPath, null));
			};
		}
	}

	/// <summary>
	/// Editor of a property holding an object that shows the object's own context (the
	/// property's sub-context) as a property grid in place.
	/// </summary>
	public class PropertyGridEmbeddedEditor : EditorBase
	{
		private readonly ContextEditor editor = new ContextEditor();

		public PropertyGridEmbeddedEditor()
		{
			this.Content = this.editor;
		}

		public override PropertyEditorLabelPlacement LabelPlacement
		{
			get { return PropertyEditorLabelPlacement.Top; }
		}

		public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
		{
			base.Initialize(provider, context);
			this.editor.SetContextBuilder(new SubContextBuilder(provider, context.NodePath, null));
		}
	}
}

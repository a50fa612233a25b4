using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// Shows the editor of a property grid node beside or above the property's label, as the
	/// editor's LabelPlacement asks (always above it in an embedded grid, labelAbove). The editor is the class the node's EditorClassName names,
	/// resolved through EditorFactory. A context popup the editor asks for is shown as a context
	/// editor in an OK/Cancel dialog (with the provided objects of the grid holding this host), and
	/// its end is handed back to the editor.
	/// </summary>
	public class EditorHost : ContentControl
	{
		public EditorHost(IEditorHostNode node, bool labelAbove = false)
		{
			this.Node = node;
			this.IsTabStop = false;
			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.Editor = CreateEditor(node.NodeInformation.PropertyNode.EditorClassName);
			this.Editor.ContextPopup += this.OnEditorContextPopup;
			this.Editor.Initialize(node.ContextProvider, node.NodeInformation);
			PropertyEditorLabelPlacement placement = this.Editor.LabelPlacement;
			this.Content = this.Layout((UIElement)this.Editor, labelAbove && placement != PropertyEditorLabelPlacement.None ? PropertyEditorLabelPlacement.Top : placement);
			node.SetEditor(this);
		}

		public IEditorHostNode Node { get; private set; }

		public IPropertyEditor Editor { get; private set; }

		public string Label
		{
			get
			{
				ContextPropertyNode property = this.Node.NodeInformation.PropertyNode;
				return string.IsNullOrEmpty(property.DisplayName) ? property.Name : property.DisplayName;
			}
		}

		/// <summary>
		/// A new editor of the class an editor name gives ("default:..." names through the
		/// EditorFactory table, others as type names).
		/// </summary>
		public static IPropertyEditor CreateEditor(string editorClassName)
		{
			return (IPropertyEditor)Activator.CreateInstance(EditorFactory.GetEditorType(editorClassName));
		}

		private UIElement Layout(UIElement editor, PropertyEditorLabelPlacement placement)
		{
			if (placement == PropertyEditorLabelPlacement.None)
				return editor;
			var label = new TextBlock { Text = this.Label, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 6, 2) };
			var grid = new Grid();
			grid.Children.Add(label);
			grid.Children.Add(editor);
			if (placement == PropertyEditorLabelPlacement.Top)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add(new RowDefinition());
				Grid.SetRow(editor, 1);
				return grid;
			}
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition());
			Grid.SetColumn(editor, 1);
			label.VerticalAlignment = placement == PropertyEditorLabelPlacement.Left ? VerticalAlignment.Center : VerticalAlignment.Top;
			return grid;
		}

		private void OnEditorContextPopup(IPropertyEditor editor, ContextPopupArgs args)
		{
			var contextEditor = new ContextEditor();
			// The popup is outside this grid's tree: its editors get the objects this grid provides.
			ContextEditor parent = Extenders.GetProvidedStuff<ContextEditor>(this);
			if (parent != null)
				parent.CopyProvidedObjectsTo(contextEditor);
			contextEditor.SetContextBuilder(args.ContextBuilder);
			var dialog = new OKCancelDialog();
			dialog.SetupDialog(this.Label, null, contextEditor);
			// The edit ends in the content (Enter, Escape) or by OK (the context submits and its
			// AfterEditComplete runs); then the editor hears of it and the dialog closes.
			contextEditor.EditComplete += (s, e) =>
			{
				editor.ContextPopupClosed(contextEditor.DialogResult == true, contextEditor.Context);
				if (dialog.IsOpen)
					dialog.Close(contextEditor.DialogResult);
			};
			dialog.Closed += (s, e) =>
			{
				if (contextEditor.DialogResult != null)
					return;
				if (dialog.IsConfirmed)
				{
					contextEditor.EndEdit(true);
					// An edit that refused to commit (its issues were shown) is not taken.
					if (contextEditor.DialogResult == null)
						editor.ContextPopupClosed(false, contextEditor.Context);
				}
				else
					editor.ContextPopupClosed(false, contextEditor.Context);
			};
			dialog.Show();
		}
	}
}

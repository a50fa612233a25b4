using System.Windows;
using System.ComponentModel;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
	/// <summary>
	/// Editor for thickness values
	/// </summary>
	public class ThicknessEditor : EditorBase
    {
		/// <summary>
		/// Control representing the editor on the inside
		/// </summary>
		private CornerThicknessEditorControl editor;

		/// <summary>
		/// The editor should render its left:top aligned for best rendering.
		/// </summary>
		public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement
		{
			get
			{
				return NorbeTix.UI.Core.PropertyEditorLabelPlacement.Top;
			}
		}

		/// <summary>
		/// Sets up the inner editor
		/// </summary>
		public override void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, PropertyNodeInformation context)
		{
			// Initialize may run more than once; the old control's handler is removed before a new
			// control replaces it.
			if (editor != null)
				editor.PropertyChanged -= this.OnEditorPropertyChanged;

            editor = new CornerThicknessEditorControl();

			if(editor != null)
				editor.PropertyChanged += this.OnEditorPropertyChanged;
			Content = editor;
			HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
			// Base initialization comes after the control is set up so a value read lands on the
			// new control.
			base.Initialize(provider, context); 
		}

		/// <summary>
		/// Called, when the editor is required to read the local value.
		/// </summary>
		public override void ReadValue()
		{
			// The stored value is read as a Thickness and loaded into the control, which edits its
			// four sides.
			Thickness cornerThickness = GetValue<Thickness>();
			editor.SetupDialog(cornerThickness);
		}

		/// <summary>
		/// Updates the thickness value if the editor has changed
		/// </summary>
		void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change on the inner control writes the full thickness back.
			SetValue(editor.GetThickness());
		}
	}
}

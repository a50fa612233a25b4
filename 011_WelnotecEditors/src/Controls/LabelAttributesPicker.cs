using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls;
using System.Windows.Controls;
using System.Windows.Documents;
using NorbeTix.UI.Themes;

using NorbeTix.UI.Utilities;

namespace Welnotec.Editors.Controls {
	/// <summary>
	/// The drop-down button part is looked up as ButtonBase, matching the declared part type,
	/// so a template may supply any ButtonBase.
	/// </summary>
	[TemplatePart( Name = ElementRoot, Type = typeof( FrameworkElement ) )]
	[TemplatePart( Name = ElementButton, Type = typeof( ButtonBase ) )]
	[TemplatePart( Name = ElementTextAttributes, Type = typeof( TextBlock ) )]
	[TemplatePart( Name = ElementBrushPreview, Type = typeof( BrushPreview ) )]
	public class LabelAttributesPicker : SilverDropDown {
		private const string ElementRoot = "PickerRoot";
		private const string ElementButton = "Button";
		private const string ElementTextAttributes = "TextAttributes";
		private const string ElementBrushPreview = "BrushPreview";

		private FrameworkElement rootElement = null;
		private ButtonBase dropDownButton = null;
		private TextBlock textAttributes = null;
		private BrushPreview brushPreview = null;

		private LabelAttributesDialog dialog;

		/// <summary>
		/// Occurs when the label attributes have been changed through the dialog.
		/// </summary>
		public event EventHandler LabelAttributesChanged;

		public LabelAttributesPicker() {
			ThemeManager.SetStyleKey( this, "LabelPickerStyle" );
		}

		/// <summary>
		/// Applies a control template to the control (called when the template object has been created,
		/// but before rendering).
		/// Implementation of System.Windows.FrameworkElement.OnApplyTemplate()
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			rootElement = GetTemplateChild( ElementRoot ) as FrameworkElement;

			if( dropDownButton != null ) dropDownButton.Click -= new RoutedEventHandler( OnDropDownButtonClick );
			dropDownButton = GetTemplateChild( ElementButton ) as ButtonBase;
			if( dropDownButton != null ) {
				dropDownButton.Click += new RoutedEventHandler( OnDropDownButtonClick );
				// Kept out of the tab order so keyboard focus goes to the picker itself.
				dropDownButton.IsTabStop = false;
			}

			textAttributes = GetTemplateChild( ElementTextAttributes ) as TextBlock;

			brushPreview = GetTemplateChild( ElementBrushPreview ) as BrushPreview;

			DisplayTextAttributes();
		}

		/// <summary>
		/// Gets or sets the LabelAttributes object for the LabelAttributesPicker.
		/// </summary>
		public LabelAttributes LabelAttributes {
			get { return (LabelAttributes)GetValue( LabelAttributesProperty ); }
			set { SetValue( LabelAttributesProperty, value ); }
		}

		/// <summary>
		/// Identifies the LabelAttributes dependency property.
		/// </summary>
		public static readonly DependencyProperty LabelAttributesProperty =
			DependencyProperty.Register( "LabelAttributes", typeof( LabelAttributes ),
					typeof( LabelAttributesPicker ),
					new PropertyMetadata( ( d, e ) => {
						LabelAttributesPicker picker = d as LabelAttributesPicker;
						if( picker != null ) picker.DisplayTextAttributes();
					} ) );

		/// <summary>
		/// Initializes the drop-down popup and content.
		/// </summary>
		protected override void InitializeContent() {
			// NaN leaves the top and left offsets unset so the popup is placed from the
			// bottom-right instead.
			offsetTop = offsetLeft = double.NaN;
			offsetBottom = offsetRight = 0;
			verticalAlignment = VerticalAlignment.Top;
			horizontalAlignment = HorizontalAlignment.Right;
			// Auto-close is off so clicks inside the dialog do not dismiss the popup; it closes
			// only on OK, Cancel or the button.
			autoClose = false;

			dialog = new LabelAttributesDialog();
			dialog.DialogClosed += new RoutedEventHandler(OnDialogClosed);
		}

		/// <summary>
		/// Gets the root element of the LabelAttributesPicker.
		/// </summary>
		protected override FrameworkElement RootElement {
			get { return rootElement; }
		}

		/// <summary>
		/// Gets the drop down content element.
		/// </summary>
		protected override FrameworkElement ContentElement {
			get { return dialog; }
		}

		/// <summary>
		/// Performs logic needed when the drop down is shown.
		/// </summary>
		private void ApplyLogic() {
			// The dialog edits a copy, so cancelling leaves the bound LabelAttributes untouched.
			dialog.LabelProperties = new LabelAttributes( LabelAttributes );
			// Set focus on the dialog
			dialog.Focus();
		}

		/// <summary>
		/// Updates the text attributes text.
		/// </summary>
		private void DisplayTextAttributes() {
			if( LabelAttributes == null ) {
				return;

			}


			if( brushPreview != null ) {
				brushPreview.Brush = ColorUtilities.GetBrush( LabelAttributes.LabelColor );
			}

			if( textAttributes != null ) {
				textAttributes.Inlines.Clear();

				// Summary text, e.g. size 12 bold and underlined gives "12px,B,U" with the letters
				// in bold.
				textAttributes.Inlines.Add( new Run { Text = string.Format( "{0}px", LabelAttributes.FontSize ) } );

				if( LabelAttributes.IsBold ) {
					textAttributes.Inlines.Add( new Run { Text = "," } );
					textAttributes.Inlines.Add( new Run { Text = "B", FontWeight = FontWeights.Bold } );
				}

				if( LabelAttributes.IsItalic ) {
					textAttributes.Inlines.Add( new Run { Text = "," } );
					textAttributes.Inlines.Add( new Run { Text = "I", FontWeight = FontWeights.Bold } );
				}

				if( LabelAttributes.IsUnderlined ) {
					textAttributes.Inlines.Add( new Run { Text = "," } );
					textAttributes.Inlines.Add( new Run { Text = "U", FontWeight = FontWeights.Bold } );
				}
			}
		}

		#region Eventing
		private void OnDropDownButtonClick(
				object sender, RoutedEventArgs e ) {
			// The button toggles the drop-down: it loads a fresh copy into the dialog before
			// opening, or closes when already shown.
			if( !shown ) {
				ApplyLogic();
				OpenDropDown();
			} else {
				CloseDropDown();
			}
		}

		private void OnDialogClosed( object sender, RoutedEventArgs e ) {
			// Focus returns to the picker before the popup closes so it is not lost with the
			// dialog content.
			Focus();
			CloseDropDown();
			if (dialog.DialogResult) {
				// A new copy is assigned, so the dependency property changes and refreshes the
				// summary even when the dialog reused the object.
				LabelAttributes = new LabelAttributes(dialog.LabelProperties);
				OnLabelAttributesChanged();
			}
		}

		private void OnLabelAttributesChanged() {
			if( LabelAttributesChanged != null )
				LabelAttributesChanged( this, EventArgs.Empty );
		}
		#endregion
	}
}

/*
 * Edits a LabelAttributes object with a live preview: font family, size, bold, italic, underline
 * and color. OnApplyTemplate looks up the template parts, moves the event handlers onto them,
 * fills the choice lists, pushes the current attributes into the controls and then sets
 * isInitialized. After that, each control change writes straight into the assigned object and
 * refreshes the preview. Assigning LabelProperties pushes its values back into the controls. OK
 * and Cancel record DialogResult and raise DialogClosed; because edits go into the assigned object
 * in place, a caller that wants Cancel to discard changes must pass a copy.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using Color = System.Windows.Media.Color;

namespace Welnotec.Editors.Controls {
	/// <summary>
	/// These name the parts OnApplyTemplate looks up; every use of them is null-checked, so a
	/// template may leave any of them out.
	/// </summary>
	[TemplatePart( Name = "ColorPicker", Type = typeof( SilverColorPicker ) )]
	[TemplatePart( Name = "CancelButton", Type = typeof( Button ) )]
	[TemplatePart( Name = "FontSizeSelector", Type = typeof( ComboBox ) )]
	[TemplatePart( Name = "BoldToggleButton", Type = typeof( ToggleButton ) )]
	[TemplatePart( Name = "ItalicToggleButton", Type = typeof( ToggleButton ) )]
	[TemplatePart( Name = "UnderlineToggleButton", Type = typeof( ToggleButton ) )]
	[TemplatePart( Name = "FontFamilySelector", Type = typeof( ComboBox ) )]
	[TemplatePart( Name = "TextPreview", Type = typeof( TextBlock ) )]
	[TemplatePart( Name = "OKButton", Type = typeof( Button ) )]
	public class LabelAttributesDialog : ContentControl {
		#region Member Variables

		/// <summary>
		/// Stays false until OnApplyTemplate finishes, so the selection events raised while the
		/// lists are filled with defaults (Arial, 11) cannot overwrite the assigned attributes.
		/// </summary>
		private bool isInitialized = false;
		/// <summary>
		/// True after OK and false after Cancel, but only when DialogClosed has a subscriber;
		/// otherwise it keeps its last value.
		/// </summary>
		private bool dialogResult = false;

		/// <summary>
		/// This is the object being edited; the handlers change it in place instead of working on a
		/// copy.
		/// </summary>
		private LabelAttributes labelAttribures;

		private ComboBox fontFamilySelector;
		private ComboBox fontSizeSelector;
		private ToggleButton boldToggleButton;
		private ToggleButton italicToggleButton;
		private ToggleButton underlineToggleButton;
		private SilverColorPicker colorPicker;
		private TextBlock textPreview;
		private Border previewBackground;
		private Button okButton;
		private Button cancelButton;

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the user has closed the dialog.
		/// </summary>
		public event RoutedEventHandler DialogClosed;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the LabelAttributesDialog class.
		/// </summary>
		public LabelAttributesDialog() {
			// Links the control to the theme style named LabelAttributesDialog.
			ThemeManager.SetStyleKey( this, "LabelAttributesDialog" );
		}

		#endregion
	

		#region Methods

		/// <summary>
		/// Applies a control template to the control (called when the template object has been created,
		/// but before rendering).
		/// Implementation of System.Windows.FrameworkElement.OnApplyTemplate()
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// Font
			if( fontFamilySelector != null ) fontFamilySelector.SelectionChanged -= new SelectionChangedEventHandler( OnFontFamilySelectionChanged );
			// Detaching from the previous part before the lookup keeps handlers off controls from
			// an earlier template and stops a reapplied template from handling each event twice.
			fontFamilySelector = GetTemplateChild( "FontFamilySelector" ) as ComboBox;
			if( fontFamilySelector != null ) fontFamilySelector.SelectionChanged += new SelectionChangedEventHandler( OnFontFamilySelectionChanged );

			if( fontSizeSelector != null ) fontSizeSelector.SelectionChanged -= new SelectionChangedEventHandler( OnFontSizeSelectionChanged );
			fontSizeSelector = GetTemplateChild( "FontSizeSelector" ) as ComboBox;
			if( fontSizeSelector != null ) fontSizeSelector.SelectionChanged += new SelectionChangedEventHandler( OnFontSizeSelectionChanged );

			// One handler serves both Checked and Unchecked and reads IsChecked, so either
			// transition updates the attribute.
			if( boldToggleButton != null ) {
				boldToggleButton.Checked -= new RoutedEventHandler( OnBoldToggled );
				boldToggleButton.Unchecked -= new RoutedEventHandler( OnBoldToggled );
			}
			boldToggleButton = GetTemplateChild( "BoldToggleButton" ) as ToggleButton;
			if( boldToggleButton != null ) {
				boldToggleButton.Checked += new RoutedEventHandler( OnBoldToggled );
				boldToggleButton.Unchecked += new RoutedEventHandler( OnBoldToggled );
			}

			if( italicToggleButton != null ) {
				italicToggleButton.Checked -= new RoutedEventHandler( OnItalicToggled );
				italicToggleButton.Unchecked -= new RoutedEventHandler( OnItalicToggled );
			}
			italicToggleButton = GetTemplateChild( "ItalicToggleButton" ) as ToggleButton;
			if( italicToggleButton != null ) {
				italicToggleButton.Checked += new RoutedEventHandler( OnItalicToggled );
				italicToggleButton.Unchecked += new RoutedEventHandler( OnItalicToggled );
			}

			if( underlineToggleButton != null ) {
				underlineToggleButton.Checked -= new RoutedEventHandler( OnUnderlineToggled );
				underlineToggleButton.Unchecked -= new RoutedEventHandler( OnUnderlineToggled );
			}
			underlineToggleButton = GetTemplateChild( "UnderlineToggleButton" ) as ToggleButton;
			if( underlineToggleButton != null ) {
				underlineToggleButton.Checked += new RoutedEventHandler( OnUnderlineToggled );
				underlineToggleButton.Unchecked += new RoutedEventHandler( OnUnderlineToggled );
			}

			// Color
			if( colorPicker != null ) colorPicker.SelectedColorChanged -= new EventHandler( OnSelectedColorChanged );
			colorPicker = GetTemplateChild( "ColorPicker" ) as SilverColorPicker;
			if( colorPicker != null ) colorPicker.SelectedColorChanged += new EventHandler( OnSelectedColorChanged );

			// Buttons
			if( okButton != null ) okButton.Click -= new RoutedEventHandler( OnOkButtonClick );
			okButton = GetTemplateChild( "OKButton" ) as Button;
			if( okButton != null ) okButton.Click += new RoutedEventHandler( OnOkButtonClick );
			if( cancelButton != null ) cancelButton.Click -= new RoutedEventHandler( OnCancelButtonClick );
			cancelButton = GetTemplateChild( "CancelButton" ) as Button;
			if( cancelButton != null ) cancelButton.Click += new RoutedEventHandler( OnCancelButtonClick );

			// Preview
			textPreview = GetTemplateChild( "TextPreview" ) as TextBlock;
			previewBackground = GetTemplateChild( "previewBackground" ) as Border;

			// The lists must be filled before InitializeControls, so that assigning SelectedItem
			// can match an existing item.
			InitializeFontSizes();

			InitializeControls();
				
			// This is set last, so that events raised by the two calls above are ignored by the
			// handlers.
			isInitialized = true;
		}
		#endregion

		#region Properties

		/// <summary>
		/// LabelAttributes to be modified within the dialog.
		/// </summary>
		public LabelAttributes LabelProperties {
			get { return labelAttribures; }
			set {
				labelAttribures = value;
				// Before the template is applied, all parts are null, and this call does nothing
				// visible.
				InitializeControls();
			}
		}

		/// <summary>
		/// Gets whether or not the DialogClosed event was initiated by the control.
		/// </summary>
		public bool DialogResult {
			get { return dialogResult; }
		}

		#endregion

		#region Helpers
		private void InitializeFontSizes() {		
			if( fontFamilySelector != null ) {
				// "Default" is at index 0, so SelectedIndex 1 selects "Arial" until attributes are
				// applied.
				fontFamilySelector.ItemsSource = new string[] { 
					"Default",
					"Arial", 
					"Arial Black", 
					"Comic Sans MS", 
					"Courier New", 
					"Georgia", 
					"Lucida Grande", 
					"Times New Roman", 
					"Trebuchet MS", 
					"Verdana" 
				};
				fontFamilySelector.SelectedIndex = 1;

			}
			if( fontSizeSelector != null ) {
				fontSizeSelector.ItemsSource = new double[] {
					8d, 
                    9d, 
                    10d, 
                    11d, 
                    12d, 
                    14d, 
                    16d, 
                    18d, 
                    20d, 
                    22d, 
                    24d, 
                    26d, 
                    28d, 
                    36d, 
                    48d, 
                    72d 
				};
				// The items are boxed doubles, and 11d equals the 11 item by value, so that item
				// is selected.
				fontSizeSelector.SelectedItem = 11d;
			}
		}

		private void InitializeControls() {
			// With no attributes assigned, the controls keep the defaults from
			// InitializeFontSizes.
			if( LabelProperties == null ) {
				return;
			}

			// Once isInitialized is true, these assignments raise the change handlers, which write
			// the same values back and refresh the preview. A value with no matching item leaves
			// SelectedItem null, and the handlers skip a null selection.
			if( fontFamilySelector != null ) fontFamilySelector.SelectedItem = LabelProperties.FontFamily;
			if( fontSizeSelector != null ) fontSizeSelector.SelectedItem = LabelProperties.FontSize;
			if( colorPicker != null ) colorPicker.DesignerColor = LabelProperties.LabelColor;
			if( boldToggleButton != null ) boldToggleButton.IsChecked = LabelProperties.IsBold;
			if( italicToggleButton != null ) italicToggleButton.IsChecked = LabelProperties.IsItalic;
			if( underlineToggleButton != null ) underlineToggleButton.IsChecked = LabelProperties.IsUnderlined;

			UpdateTextPreview();
		}

		/// <summary>
		/// This assumes LabelProperties is non-null; InitializeControls and every handler check
		/// that before calling.
		/// </summary>
		private void UpdateTextPreview() {
			if( textPreview != null ) {
				textPreview.FontFamily = new FontFamily( LabelProperties.FontFamily );
				textPreview.FontSize = LabelProperties.FontSize;
				textPreview.Foreground = ColorUtilities.GetBrush( LabelProperties.LabelColor );
				textPreview.FontWeight = LabelProperties.IsBold ? FontWeights.Bold : FontWeights.Normal;
				textPreview.FontStyle = LabelProperties.IsItalic ? FontStyles.Italic : FontStyles.Normal;
				// A null decoration collection removes the underline.
				textPreview.TextDecorations = LabelProperties.IsUnderlined ? TextDecorations.Underline : null;

                // The background is recomputed on every preview update from the label color and
                // the current background.
                previewBackground.Background = DesignerColorUtilities.GetContrast(LabelProperties.LabelColor, previewBackground.Background);
			}
		}
		#endregion

		#region Events

		private void OnOkButtonClick( object sender, RoutedEventArgs e ) {
			// With no subscriber, a click does nothing: dialogResult is left unchanged and no
			// event is raised.
			if (DialogClosed != null) {
				dialogResult = true;
				DialogClosed(this, new RoutedEventArgs());
			}
		}

		private void OnCancelButtonClick( object sender, RoutedEventArgs e ) {
			if (DialogClosed != null) {
				dialogResult = false;
				DialogClosed(this, new RoutedEventArgs());
			}
		}

		private void OnFontFamilySelectionChanged( object sender, SelectionChangedEventArgs e ) {
			// All three guards are needed: attributes must exist, setup must be finished, and a
			// selection with no match (null) must not write over FontFamily.
			if( LabelProperties != null &&  isInitialized && fontFamilySelector.SelectedItem != null ) {
				LabelProperties.FontFamily = (string)fontFamilySelector.SelectedItem;
				UpdateTextPreview();
			}
		}

		private void OnFontSizeSelectionChanged( object sender, SelectionChangedEventArgs e ) {
			if( LabelProperties != null && isInitialized && fontSizeSelector.SelectedItem != null ) {
				// The cast succeeds because ItemsSource is a double[], so each item is a boxed
				// double.
				LabelProperties.FontSize = (double)fontSizeSelector.SelectedItem;
				UpdateTextPreview();
			}
		}

		private void OnBoldToggled( object sender, RoutedEventArgs e ) {
			if( LabelProperties != null && isInitialized ) {
				// IsChecked is nullable; an indeterminate (null) state counts as not bold.
				LabelProperties.IsBold = boldToggleButton.IsChecked ?? false;
				UpdateTextPreview();
			}
		}

		private void OnItalicToggled( object sender, RoutedEventArgs e ) {
			if( LabelProperties != null && isInitialized ) {
				LabelProperties.IsItalic = italicToggleButton.IsChecked ?? false;
				UpdateTextPreview();
			}
		}

		private void OnUnderlineToggled( object sender, RoutedEventArgs e ) {
			if( LabelProperties != null && isInitialized ) {
				LabelProperties.IsUnderlined = underlineToggleButton.IsChecked ?? false;
				UpdateTextPreview();
			}
		}

		private void OnSelectedColorChanged( object sender, EventArgs e ) {
			if( LabelProperties != null && isInitialized ) {
				// This reads DesignerColor, the same property InitializeControls writes, so the
				// color round-trips through the picker.
				LabelProperties.LabelColor = colorPicker.DesignerColor;
				UpdateTextPreview();
			}
		}
		#endregion
	}
}

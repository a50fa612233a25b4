/*
 * A button that starts a flow when clicked at run time and shows its text in a configurable font.
 * Text is stored as ComponentName, and a ComponentName change copies the name into the button
 * content and re-announces Text. TextFont is read through GetLabelAttributes with useFormFont and
 * the button's own attributes, and a TextFont change reapplies family, size, color, weight and
 * style to the button. ReadComplete applies the font once more after loading.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities.validation.Rules;

namespace Welnotec.Components
{
	public class SilverStartFlowButton : BaseStartFlowButton<Button>, IReadComplete
	{
		[WritableValue]
		[PropertyClassification(0, "Text", new[] { "Common Properties" })]
		[EmptyStringRule(DecisionsFramework.BreakLevel.Warning)]
		public string Text
		{
			get
			{
				return ComponentName;
			}

			set
			{
				ComponentName = value;
			}
		}

		[WritableValue]
		[PropertyClassification(20, "Button Font Attributes", new[] { "View" })]
		[PropertyHiddenByValue("UseFormFont", true, true)]
		public LabelAttributes TextFont
		{
			get { return GetLabelAttributes(useFormFont, buttonFontAttributes); }
			set
			{
				// A null assignment is replaced by fresh default attributes, so the button's own
				// font is never null after a set.
				if (value == null)
					buttonFontAttributes = new LabelAttributes();
				else
					buttonFontAttributes = value;
				OnPropertyChanged("TextFont");
			}
		}

		private bool useFormFont = false;

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new[] { "View" })]
		public bool UseFormFont
		{
			get { return useFormFont; }
			set
			{
				// TextFont is named among the changed properties because its getter depends on
				// this flag, so the button restyles when the flag flips.
				ChangeProperty(ref useFormFont, value, new[] { "UseFormFont", "TextFont" });
			}
		}

		private LabelAttributes buttonFontAttributes;
		/// <summary>
		/// Keeps UpdateTypedContent from running before buttonFontAttributes exists; the
		/// constructor sets it only after assigning the field.
		/// </summary>
		private bool isFontAttributesInitialized = false;

		public SilverStartFlowButton()
			: base(new Size(120, 25))
		{
			Text = "Start Flow";
			buttonFontAttributes = new LabelAttributes();
			isFontAttributesInitialized = true;
			TypedContent.Click += OnButtonClick;
		}

		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			// Clicks in the designer are ignored; only the runtime environment starts the flow.
			if (EnvironmentState != SilverEnvironmentState.Runtime)
				return;
			StartFlow();
		}

		private void UpdateTypedContent()
		{
			LabelAttributes buttonfont = TextFont;
			if (buttonfont != null)
			{
				TypedContent.FontFamily = new FontFamily(buttonfont.FontFamily);
				TypedContent.FontSize = buttonfont.FontSize;
				TypedContent.Foreground = ColorUtilities.GetBrush(buttonfont.LabelColor);
				// IsBold and IsItalic are compared with true, so only an explicit true gives bold
				// or italic.
				TypedContent.FontWeight = buttonfont.IsBold == true ? FontWeights.Bold : FontWeights.Normal;
				TypedContent.FontStyle = buttonfont.IsItalic == true ? FontStyles.Italic : FontStyles.Normal;
			}
		}

		protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);
			if (e.PropertyName == "ComponentName")
			{
				TypedContent.Content = ComponentName;
				OnPropertyChanged("Text");
			}
			else if (e.PropertyName == "TextFont")
			{
				if (isFontAttributesInitialized)
					UpdateTypedContent();
			}
		}

		public void ReadComplete()
		{
			isFontAttributesInitialized = true;
			UpdateTypedContent();
		}
	}

}

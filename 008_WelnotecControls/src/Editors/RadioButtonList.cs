/*
 * A single-selection ListBox whose style and panel come from EditorsResources, with a vertical
 * stack by default. Every item container gets the same per-instance Guid as its Tag. The font
 * method swaps in a fresh item container style, and IsHorizontal switches between the horizontal
 * and vertical stack panels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnotec.Core;

namespace Welnotec.Controls.Editors {
	public class RadioButtonList : ListBox {

		private TextBlock _listText;

		public TextBlock ListText {
			get { return _listText; }
			set { _listText = value; }
		}

		/// <summary>
		/// One value per list instance, so containers of different lists carry different tags.
		/// </summary>
		private readonly Guid tag = Guid.NewGuid();
		private bool isHorizontal = false;

		public RadioButtonList(){
			
			Style = EditorsResources.RadioButtonList;
			ItemsPanel = EditorsResources.VerticalStack;
			SelectionMode = SelectionMode.Single;
		}

		public override void OnApplyTemplate() {

			base.OnApplyTemplate();
			// This is null when the template has no part named "TextBlock" or that part is not a
			// TextBlock.
			ListText = this.GetTemplateChild("TextBlock") as TextBlock;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {

			base.PrepareContainerForItemOverride(element, item);
			if (element is ListBoxItem)
				((ListBoxItem)element).Tag = tag;
		}

		public void UpdateRadioButtonListFont(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, Brush foreground, TextDecorationCollection textDecoration) {

			// ReferenceEquals picks the underline style only for the exact
			// TextDecorations.Underline instance, so an equal but separate collection gets the
			// plain style.
			Style style = ReferenceEquals(textDecoration, TextDecorations.Underline) ? EditorsResources.RadioButtonListBoxItemStyleWithUnderline : EditorsResources.RadioButtonListBoxItemStyle;

			// Each call builds a new style layered on the base one, replacing any earlier font
			// settings rather than adding to them.
			Style newStyle = new Style();
			newStyle.TargetType = typeof(ListBoxItem);
			newStyle.BasedOn = style;
			newStyle.Setters.Add(new Setter(FontFamilyProperty, fontFamily));
			newStyle.Setters.Add(new Setter(FontSizeProperty, fontSize));
			newStyle.Setters.Add(new Setter(FontWeightProperty, fontWeight));
			newStyle.Setters.Add(new Setter(FontStyleProperty, fontStyle));
			newStyle.Setters.Add(new Setter(ForegroundProperty, foreground));

			ItemContainerStyle = newStyle;
		}

		public Boolean IsHorizontal {

			get {return isHorizontal;}
			set {

				// An unchanged value returns early, so the items panel is not reassigned.
				if (Equals(isHorizontal,value))
					return;

				isHorizontal = value;

				if (isHorizontal)
					ItemsPanel = EditorsResources.HorizontalStack;
				else
					ItemsPanel = EditorsResources.VerticalStack;
			}
		}
	}
}

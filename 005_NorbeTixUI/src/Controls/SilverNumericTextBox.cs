using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A text box for a decimal number: Value reads the text (null while it is no number) and
	/// shows a number in Culture's format; a number above Maximum is shown as Maximum. Only
	/// digits, the culture's separators and a sign can be typed.
	/// </summary>
	public class SilverNumericTextBox : TextBox
	{
		private CultureInfo culture = CultureInfo.CurrentUICulture;

		public CultureInfo Culture
		{
			get { return culture; }
			set { culture = value ?? CultureInfo.CurrentUICulture; }
		}

		/// <summary>
		/// The largest value allowed; null for none.
		/// </summary>
		public decimal? Maximum { get; set; }

		public decimal? Value
		{
			get
			{
				decimal value;
				if (!decimal.TryParse(Text, NumberStyles.Number, culture, out value))
					return null;
				return Maximum.HasValue && value > Maximum.Value ? Maximum.Value : value;
			}
			set
			{
				if (!value.HasValue)
				{
					Text = string.Empty;
					return;
				}
				decimal shown = Maximum.HasValue && value.Value > Maximum.Value ? Maximum.Value : value.Value;
				Text = shown.ToString("N", culture);
			}
		}

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			NumberFormatInfo format = culture.NumberFormat;
			foreach (char c in e.Text)
			{
				string s = c.ToString();
				if (!char.IsDigit(c) && s != format.NumberDecimalSeparator && s != format.NumberGroupSeparator && s != format.NegativeSign && s != format.PositiveSign)
				{
					e.Handled = true;
					return;
				}
			}
			base.OnPreviewTextInput(e);
		}
	}
}

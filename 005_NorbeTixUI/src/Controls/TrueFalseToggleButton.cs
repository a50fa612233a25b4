using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A toggle button that holds a true/false value and shows TrueText or FalseText for it. Each
	/// click flips the value and raises Clicked.
	/// </summary>
	public class TrueFalseToggleButton : ToggleButton
	{
		private string trueText = "True";
		private string falseText = "False";

		public TrueFalseToggleButton()
		{
			IsChecked = false;
			UpdateText();
		}

		public event EventHandler Clicked;

		public bool IsTrue
		{
			get { return IsChecked == true; }
			set
			{
				IsChecked = value;
				UpdateText();
			}
		}

		public string TrueText
		{
			get { return trueText; }
			set
			{
				trueText = value;
				UpdateText();
			}
		}

		public string FalseText
		{
			get { return falseText; }
			set
			{
				falseText = value;
				UpdateText();
			}
		}

		protected override void OnClick()
		{
			base.OnClick();
			UpdateText();
			EventHandler handler = Clicked;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void UpdateText()
		{
			Content = IsTrue ? trueText : falseText;
		}
	}
}

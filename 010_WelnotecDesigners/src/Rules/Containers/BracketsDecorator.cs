using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Rules.Containers {
	public partial class BracketsDecorator : ContentControl {
		private Boolean isBracketed = false;

		public BracketsDecorator() {
			this.InitializeComponent();
		}

		public Boolean IsBracketed {
			get {
				return this.isBracketed;
			}
			set {
				if (this.isBracketed == value)
					return;

				// Assignment inside the condition stores the new value and branches on it; false
				// restores the default template so only the plain content shows.
				if (this.isBracketed = value) {
					this.Template = (ControlTemplate)this.Resources["Bracketed"];
				}
				else {
					this.ClearValue(Control.TemplateProperty);
				}
			}
		}
	}
}

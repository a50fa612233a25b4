/*
 * Shows one action as text and exposes the action model's debug flags as five boolean properties.
 * The style is chosen once, in the constructor, from the model's debug mode. Any later model
 * change whose property name begins with "Debug" re-raises change notifications for all five
 * properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers {
	public class ActionTextView : ActionViewBase {
		public ActionTextView(ActionModel action)
			: base(action) {
			this.Style = action.IsInDebugMode ? RuleStyles.Text_Action_DebugStyle : RuleStyles.Text_Action_Style;
		}

		public Boolean IsNormalText {
			get {
				return !this.IsCurrentText && !this.IsCurrentPathText && !this.IsSuccessText && !this.IsFailureText;
			}
		}

		public Boolean IsCurrentText {
			get {
				return this.Model != null && this.Model.DebugCurrent;
			}
		}

		public Boolean IsCurrentPathText {
			get {
				return this.Model != null && this.Model.DebugCurrentPath;
			}
		}

		public Boolean IsSuccessText {
			get {
				// Success and failure are suppressed while the action is the current one, so
				// IsCurrentText wins. IsCurrentPathText has no such check.
				return this.Model != null && !this.Model.DebugCurrent && this.Model.DebugSuccess;
			}
		}

		public Boolean IsFailureText {
			get {
				return this.Model != null && !this.Model.DebugCurrent && this.Model.DebugFailure;
			}
		}

		protected override void OnModelPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnModelPropertyChanged(sender, e);

			// All five properties are raised together because each reads several flags. A null or
			// blank property name triggers nothing.
			if (!String.IsNullOrWhiteSpace(e.PropertyName) && e.PropertyName.StartsWith("Debug")) {
				this.OnPropertyChanged("IsNormalText");
				this.OnPropertyChanged("IsCurrentText");
				this.OnPropertyChanged("IsCurrentPathText");
				this.OnPropertyChanged("IsSuccessText");
				this.OnPropertyChanged("IsFailureText");
			}
		}
	}
}

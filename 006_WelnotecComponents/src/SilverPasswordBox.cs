/*
 * Wraps a WPF PasswordBox as a form component whose value is the typed password string. Designer
 * settings for the mask character and the length limits live in private fields and are announced
 * by name through OnPropertyChanged. The overridden event handler copies the mask character and
 * the maximum length onto the inner control. GetValue and SetValue read and write the control's
 * Password directly. Design-time validation checks that the two limits are ordered, and runtime
 * validation checks the current password against them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework;
using System.Linq;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Utilities;


namespace Welnotec.Components
{
    [SilverComponent("PasswordBox")]
    public sealed class SilverPasswordBox : DataContentBase<PasswordBox, string>
    {
        /// <summary>
        /// These bounds go to the number rules on both length properties, so they limit what the
        /// designer may enter, not the password itself.
        /// </summary>
        public const int Minimum_Length = -1;
        public const int Maximum_Length = 65535;

        private int minimumLength;
        private int maximumLength;
        private string cssClass;
        private SilverPasswordChar passwordChar = SilverPasswordChar.Asterisk;

		/// <summary>
		/// Hidden from the property editor; the override only forwards to the base so that the
		/// attribute has a member to sit on.
		/// </summary>
		[PropertyHidden]
		public override bool StaticInput
		{
			get
			{
				return base.StaticInput;
			}
			set
			{
				base.StaticInput = value;
			}
		}

        [PropertyClassification(5, "Password Char", new string[]
		{
			"Password Data"
		})]
		[WritableValue]
		public SilverPasswordChar PasswordChar
		{
			get
			{
				return this.passwordChar;
			}
			set
			{
				this.passwordChar = value;
				this.OnPropertyChanged("PasswordChar");
			}
		}

        [PropertyClassification(6, "Password Minimum Length", new string[] 
        { 
            "Password Data" 
        })]
        [WritableValue]
        [NumberAboveRule(Minimum_Length)]
        [NumberBelowRule(Maximum_Length)]
        public int MinimumLength
        {
            get { return minimumLength; }
            set
            {
                // Equal values return early, so no notification is raised. Both names are raised
                // because design-time validation compares the two limits, so changing either one
                // can change the other's validation state.
                if (minimumLength == value) return;
                minimumLength = value;
                OnPropertyChanged("MinimumLength");
                OnPropertyChanged("MaximumLength");
            }
        }

        [PropertyClassification(7, "Password Maximum Length", new string[] 
        { 
            "Password Data"
        })]
        [WritableValue]
        [NumberAboveRule(Minimum_Length)]
        [NumberBelowRule(Maximum_Length)]
        public int MaximumLength
        {
            get { return maximumLength; }
            set
            {
                // This uses the same early return and paired notification as MinimumLength.
                // Raising MaximumLength is what lets the handler copy the new limit onto the
                // control's MaxLength.
                if (maximumLength == value) return;
                maximumLength = value;
                OnPropertyChanged("MinimumLength");
                OnPropertyChanged("MaximumLength");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[]
        {
            "View"
        })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Dictionary, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public SilverPasswordBox()
            : base(new Size(200, 25))
        {
            // Applies the themed password-box style for forms to the inner control.
            ThemeManager.SetStyleKey(TypedContent, "PasswordBoxForForms");
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Any enum value other than X or Pound, including Asterisk, maps to '*'. Other
            // property names reach only the base handler.
            if (e.PropertyName == "PasswordChar")
            {
                if (PasswordChar == SilverPasswordChar.X)
                    TypedContent.PasswordChar = 'X';
                else if (PasswordChar == SilverPasswordChar.Pound)
                    TypedContent.PasswordChar = '#';
                else
                    TypedContent.PasswordChar = '*';
            }
            else if (e.PropertyName == "MaximumLength")
            {
                // On a PasswordBox, a MaxLength of 0 means no limit. The runtime check below also
                // skips the maximum when it is 0.
                TypedContent.MaxLength = MaximumLength;
            }
        }

        protected override string GetValue()
        {
            return TypedContent.Password;
        }

        protected override void SetValue(string value)
        {
            // Null becomes an empty string, so clearing the value leaves the control blank.
            if (value == null)
                value = string.Empty;

            TypedContent.Password = value;
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>(base.GetValidationIssues());

            // Only a strictly greater minimum is flagged, so equal limits pass. The issue is Fatal
            // and names MinimumLength.
            if (MinimumLength > MaximumLength)
                result.Add(new ValidationIssue(this, "Minimum length should not be greater then or equal to maximum length", null, BreakLevel.Fatal, "MinimumLength"));

            return result.ToArray();
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>(base.GetRuntimeValidationIssues());

            // A null password counts as length 0. For example, with MinimumLength 8 and a
            // 3-character password, one issue is added.
            if ((TypedContent.Password ?? string.Empty).Length < MinimumLength)
                result.Add(new ValidationIssue(this, string.Format("Password length cannot be less than {0}", MinimumLength)));

            // A MaximumLength of 0 or less turns this check off. With a limit of 10, an
            // 11-character password is reported.
            if (MaximumLength > 0 && (TypedContent.Password ?? string.Empty).Length > MaximumLength)
                result.Add(new ValidationIssue(this, string.Format("Password length cannot be greater than {0}", MaximumLength)));

            return result.ToArray();
        }
    }
}

/*
 * A text box component that holds a string, checks it against a chosen value type (integer,
 * decimal, money, SSN, email, plain string or a user regex) and limits its length. At design time,
 * GetValidationIssues checks the configured Text. At runtime, GetRuntimeValidationIssues checks
 * what the user typed into the box. Text and DefaultValue share one store: Text keeps a value only
 * while StaticInput is on, and a reported DefaultValue change is copied into the box.
 * MaximumNumber maps 0 to 65535 and is pushed into the box's MaxLength when it changes.
 */
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    [SilverComponent("TextBox")]
    public class SilverMaskedTextBox : DataContentBase<TextBox, string>
    {
        private bool staticinput;
        private TextType textType;
        private string customRegex;
        private int maximumNumber;
        public const int Minimum_Length = 0;
        public const int Maximum_Length = 65535;

        [WritableValue]
        [PropertyClassification(4, "Value Type", "Data")]
        public TextType TextType
        {
            get
            {
                return this.textType;
            }
            set
            {
                this.textType = value;
                this.OnPropertyChanged("TextType");
            }
        }

        /// <summary>
        /// Shown in the editor only when TextType is CustomRegex.
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Custom Mask", "Data")]
        [PropertyHiddenByValue("TextType", TextType.CustomRegex, HideWhenEquals = false)]
        public string CustomRegex
        {
            get
            {
                return this.customRegex;
            }
            set
            {
                this.customRegex = value;
                this.OnPropertyChanged("CustomRegex");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Static Input", "Data")]
        public override bool StaticInput
        {
            get
            {
                return this.staticinput;
            }
            set
            {
                this.staticinput = value;
                this.OnPropertyChanged("StaticInput");
            }
        }

        /// <summary>
        /// Hidden unless StaticInput is true, and it reads and writes DefaultValue.
        /// </summary>
        [PropertyHiddenByValue("StaticInput", true, HideWhenEquals = false)]
        [WritableValue]
        [PropertyClassification(7, "Text", "Data")]
        public string Text
        {
            get
            {
                return this.DefaultValue ?? string.Empty;
            }
            set
            {
                // Assigning Text while StaticInput is false stores an empty string. StaticInput
                // therefore has to be on before Text is set, or the value is lost.
                if (!this.StaticInput)
                {
                    this.DefaultValue = string.Empty;
                }
                else
                {
                    this.DefaultValue = value;
                }
                this.OnPropertyChanged("Text");
            }
        }

        [WritableValue]
        [PropertyClassification(7, "Maximum Length", "File Data")]
        public int MaximumNumber
        {
            // Zero means no limit was set and reads as 65535. Other values, including negative
            // ones, are returned unchanged.
            get
            {
                if(maximumNumber == 0)
                return Maximum_Length;
                else
                return maximumNumber;
            }
            set
            {
                maximumNumber = value;
                this.OnPropertyChanged("MaximumNumber");
            }
        }
        public SilverMaskedTextBox()
            : base(new Size(200, 25))
        {
        }

        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                // Null is stored as an empty string, so Text and SetValue never see null here.
                base.DefaultValue = (value ?? string.Empty);
            }
        }

        #region Implementation

        protected override string GetValue()
        {
            return TypedContent.Text;
        }

        /// <summary>
        /// An invalid pattern, or a null input, raises an ArgumentException. It is reported as a
        /// mismatch instead of failing validation outright.
        /// </summary>
        private static bool IsCustomMatch(string input, string pattern)
        {
            try
            {
                return Regex.IsMatch(input, pattern);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        protected override void SetValue(string value)
        {
            // A null or empty incoming value falls back to DefaultValue.
            TypedContent.Text = !String.IsNullOrEmpty(value) ? value : DefaultValue;
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            bool validate = false;
            var issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            // Empty text is an issue only when some output requires this field.
            if (string.IsNullOrEmpty(this.TypedContent.Text) && !DecisionsFramework.Utilities.ArrayUtilities.IsEmpty(RequiredOnOutputs))
                issues.Add(new ValidationIssue(this, string.Format("'{0}' must be specified", this.DataName ?? "")));
            if(textType == TextType.CustomRegex)
            {
                // A missing custom pattern is fatal even when the box is empty. An invalid pattern
                // shows up as "Please enter valid Text" once text is typed.
                if (string.IsNullOrEmpty(CustomRegex))
                {
                    issues.Add(new ValidationIssue(this, "Please Provide the valid custom mask", null, BreakLevel.Fatal, "CustomRegex"));

                }
                else if (!string.IsNullOrEmpty(this.TypedContent.Text) && !IsCustomMatch(this.TypedContent.Text, this.CustomRegex))
                {
                    issues.Add(new ValidationIssue(this, string.Format("Please enter valid Text"), null, BreakLevel.Fatal, "Text"));
                }
            }
            else
            {
                // Empty text passes here; otherwise each type passes only when its pattern matches; any type without a branch here,
                // CustomRegex aside, is reported as invalid. Examples: Money accepts "$12" and
                // "12.50" but not "12.5"; SSN needs "123-45-6789". The Email pattern has no
                // anchors, so a match anywhere in the text passes. Decimal accepts "12", "12.5"
                // and "12,5" but not "12a5".
                if (string.IsNullOrEmpty(this.TypedContent.Text))
                    validate = true;
                else if (this.TextType == TextType.Integer && Regex.IsMatch(this.TypedContent.Text, "^\\d*[0-9]?$"))
                    validate = true;
                else if (this.TextType == TextType.Email && Regex.IsMatch(this.TypedContent.Text, "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*"))
                    validate = true;
                else if (this.TextType == TextType.Decimal && Regex.IsMatch(this.TypedContent.Text, "^\\d*[0-9](|\\.\\d*[0-9]|,\\d*[0-9])?$"))
                    validate = true;
                else if (this.TextType == TextType.Money && Regex.IsMatch(this.TypedContent.Text, "^\\$?\\d+(\\.(\\d{2}))?$"))
                    validate = true;
                else if (this.TextType == TextType.SSN && Regex.IsMatch(this.TypedContent.Text, "^\\d{3}-\\d{2}-\\d{4}$"))
                    validate = true;
                else if (this.TextType == TextType.String)
                    validate = true;
                // The type name goes into the message, so a Decimal failure reads "Please enter
                // valid Decimal".
                if (!validate)
                    issues.Add(new ValidationIssue(this, string.Format("Please enter valid {0}", this.TextType.ToString()), null, BreakLevel.Fatal, "Text"));
            }
            return issues.ToArray();
        }
        /// <summary>
        /// Design-time checks on the configured Text: length against MaximumNumber, the custom
        /// pattern's presence, and, when StaticInput is on, the Text's format.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            bool validate = false;
            var issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            // For example, MaximumNumber 5 with Text "123456" gives a fatal issue. With
            // MaximumNumber 0 the limit is 65535.
            if(!String.IsNullOrEmpty(this.Text) && this.Text.Length > this.MaximumNumber)
            {
                issues.Add(new ValidationIssue(this, "Text length cannot be greater then Maximum length", null, BreakLevel.Fatal, "Text"));
            }
            if (textType == TextType.CustomRegex && string.IsNullOrEmpty(CustomRegex))
            {
                issues.Add(new ValidationIssue(this, "Please Provide the valid custom mask", null, BreakLevel.Fatal, "CustomRegex"));

            }
            // Unlike the runtime check, empty text is not passed up front. With StaticInput on and
            // Text empty, Integer passes because its pattern matches nothing, while Decimal,
            // Money, SSN and Email fail.
            if (this.StaticInput == true)
            {
                if (textType == TextType.CustomRegex && !string.IsNullOrEmpty(this.CustomRegex) && IsCustomMatch(this.Text, this.CustomRegex))
                    validate = true;
                else if (this.TextType == TextType.Integer && Regex.IsMatch(this.Text, "^\\d*[0-9]?$"))
                    validate = true;
                else if (this.TextType == TextType.Email && Regex.IsMatch(this.Text, "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*"))
                    validate = true;
                else if (this.TextType == TextType.Decimal && Regex.IsMatch(this.Text, "^\\d*[0-9](|\\.\\d*[0-9]|,\\d*[0-9])?$"))
                    validate = true;
                else if (this.TextType == TextType.Money && Regex.IsMatch(this.Text, "^\\$?\\d+(\\.(\\d{2}))?$"))
                    validate = true;
                else if (this.TextType == TextType.SSN && Regex.IsMatch(this.Text, "^\\d{3}-\\d{2}-\\d{4}$"))
                    validate = true;
                else if (this.TextType == TextType.String)
                    validate = true;
                if (!validate)
                    issues.Add(new ValidationIssue(this, string.Format("Please enter valid {0}", this.TextType.ToString()), null, BreakLevel.Fatal, "Text"));
            }
            return issues.ToArray();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "StaticInput":
                    // Turning StaticInput off clears Text, which empties DefaultValue and, through
                    // the DefaultValue case, the box.
                    if (!this.StaticInput)
                    {
                        this.Text = string.Empty;
                    }
                    break;
                case "DefaultValue":
                    // Reads base.DefaultValue directly and still guards against null.
                    this.TypedContent.Text = base.DefaultValue ?? string.Empty;
                    break;
                case "MaximumNumber":
                    // Goes through the property, so a stored 0 sets MaxLength to 65535.
                    this.TypedContent.MaxLength = MaximumNumber;
                    break;
            }
        }
        #endregion

    }
}

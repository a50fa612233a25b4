/*
 * Shows a ComboBox whose entries are an optional header text followed by the configured outcome
 * names, and offers those names as the form's possible outcome paths. Setting Items or TextAtTop
 * rebuilds the entry list and reselects the header. At runtime, closing the list with an outcome
 * name selected asks the runtime form surface to take that path. Fonts flow from UseFormFont and
 * LabelAttributes into the ComboBox through UpdateTypedContent, once at Initialize and again on
 * each LabelAttributes change.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    [SilverComponent("Drop Down Button")]
    public sealed class SilverDropDownButton : ContentBase<ComboBox>, ISilverFormOutcomePathProvider
    {
        /// <summary>
        /// Outcome names; may be null, which PossibleOutcomeNames turns into an empty array.
        /// </summary>
        private string[] items;
        /// <summary>
        /// Optional first entry. It is not an outcome name, so selecting it alone takes no path.
        /// </summary>
        private string textAtTop;
        private bool useFormFont=false;
        private LabelAttributes labelAttributes;
        private string labelCssClass;
        private string buttonCssClass;
        private string dropDownListCssClass;

        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Names", new string[]{ "Data" })]
        public string[] Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                OnPropertyChanged("Items");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Specify Text At Top", new string[] { "Data" })]
        public string TextAtTop
        {
            get
            {
                return textAtTop;
            }
            set
            {
                textAtTop = value;
                OnPropertyChanged("TextAtTop");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                return GetLabelAttributes(useFormFont, labelAttributes);
            }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // LabelAttributes is notified too because its getter depends on this flag.
                ChangeProperty(ref useFormFont, value,
                                      new string[] { "UseFormFont", "LabelAttributes" });
            }
        }

        public string[] PossibleOutcomeNames
        {
            // Null Items becomes an empty array, so callers can enumerate the result without a
            // null check.
            get { return Items ?? new string[0]; }
        }

        [WritableValue]
        [PropertyClassification(-5, "Label Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string LabelCssClass
        {
            get
            {
                return labelCssClass;
            }
            set
            {
                labelCssClass = value;
                OnPropertyChanged("TextBoxCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string ButtonCssClass
        {
            get
            {
                return buttonCssClass;
            }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "DropDownList Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string DropDownListCssClass
        {
            get
            {
                return dropDownListCssClass;
            }
            set
            {
                dropDownListCssClass = value;
                OnPropertyChanged("DropDownListCssClass");
            }
        }

        public SilverDropDownButton()
            : base(new Size(100, 20))
        {
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "Items" ||
                e.PropertyName == "TextAtTop")
            {
                // Only Items changes the outcome set, so PossibleOutcomeNames is re-notified for
                // it and not for TextAtTop.
                if (e.PropertyName == "Items")
                    OnPropertyChanged("PossibleOutcomeNames");
                // Example: TextAtTop "Choose" with Items ["Approve","Reject"] gives
                // ["Choose","Approve","Reject"], and "Choose" is selected. With an empty
                // TextAtTop, only the items are listed.
                var availableItems = new List<string>();
                if (!string.IsNullOrEmpty(TextAtTop)) availableItems.Add(TextAtTop);
                if (items != null && items.Length > 0) availableItems.AddRange(items);

                TypedContent.ItemsSource = availableItems.ToArray();
                TypedContent.SelectedValue = TextAtTop;
            } 
            else if (e.PropertyName == "LabelAttributes")
            {
                UpdateTypedContent();
            }
            
           
        }

        private void UpdateTypedContent()
        {
            var attr = LabelAttributes;

            if (attr != null)
            {
                TypedContent.FontFamily = new FontFamily(attr.FontFamily);
                TypedContent.FontSize = attr.FontSize;
                TypedContent.Foreground = ColorUtilities.GetBrush(attr.LabelColor);
                TypedContent.FontWeight = attr.IsBold ? FontWeights.Bold : FontWeights.Normal;
                TypedContent.FontStyle = attr.IsItalic ? FontStyles.Italic : FontStyles.Normal;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Attached after base initialization; closing the list is the only trigger for taking
            // a path.
            TypedContent.DropDownClosed += TypedContent_DropDownClosed;


            UpdateTypedContent();
        }

        private void TypedContent_DropDownClosed(object sender, EventArgs e)
        {
            // In the designer or preview, closing the list does nothing.
            if (EnvironmentState == SilverEnvironmentState.Runtime)
            {
                var fs = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
                if (fs != null)
                {
                    // Only an entry that is one of the outcome names selects a path. Picking the
                    // header, or closing with nothing selected, is ignored.
                    List<string> outcomeNames = new List<string>(PossibleOutcomeNames);

                    if (TypedContent.SelectedItem != null && outcomeNames.Contains(TypedContent.SelectedItem.ToString()))
                    {
                        fs.SelectPath(TypedContent.SelectedItem.ToString(), true);
                    }

                }
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>(base.GetValidationIssues());
            issues.AddRange(base.GetValidationIssues());

            return issues.ToArray();
        }

        
    }
}

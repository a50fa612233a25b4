/*
 * A form component that shows a checkable list, built on ListBase with a CheckedListBox as its
 * typed content, and that carries label styling settings. UpdateTypedContent turns LabelAttributes
 * into WPF font, brush and decoration values and pushes them onto the content's text block and its
 * check box items. It runs once in Initialize and again when a "LabelAttributes" property change
 * arrives through the OnPropertyChanged override. Read also copies a plural-named stored key into
 * SelectedItemDataName.
 */
using Welnotec.Controls.Editors;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Components
{
    [SilverComponent("CheckBox List")]
    public class SilverCheckBoxList : ListBase<CheckedListBox>
    {
        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);
            // Stored data holding the plural key "SelectedItemsDataName" has it copied into
            // SelectedItemDataName after the base read, so that data still names the selection.
            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                SelectedItemDataName = stream.GetValue<string>("SelectedItemsDataName");
            }
        }

        /// <summary>
        /// The plural property holds no state of its own; both names read and write the single
        /// SelectedItemDataName value.
        /// </summary>
        [ObsoleteAttribute("Please use ListBase<T>.SelectedItemDataName instead.")]
        [PropertyHidden]
        public string SelectedItemsDataName
        {
            get
            {
                return SelectedItemDataName;
            }
            set
            {
                SelectedItemDataName = value;
            }
        }


        private LabelAttributes labelAttributes;
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The getter does not return the field directly but the result of the base
            // GetLabelAttributes given useFormFont and the field, and that result is what
            // UpdateTypedContent styles with.
            get { return base.GetLabelAttributes(useFormFont, labelAttributes); }
            set
            {
                labelAttributes = value;

                // "LabelAttributes" is the name the OnPropertyChanged(sender, e) override watches
                // before restyling the content.
                OnPropertyChanged("LabelAttributes");
            }
        }

        private bool useFormFont = false;

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            // Both names are passed, so changing UseFormFont also reports LabelAttributes, whose
            // getter depends on useFormFont.
            set { base.ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes"); }
        }

        private bool showToggleButtons = true;

        [WritableValue]
        [PropertyClassification(16, "Show Toggle Buttons In Mobile Portal", new string[] { "View" })]
        public bool ShowToggleButtons
        {
            get { return showToggleButtons; }
            set
            {
                showToggleButtons = value;
                OnPropertyChanged("ShowToggleButtons");
            }
        }

        public SilverCheckBoxList()
            : base(new System.Windows.Size(120, 50))
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // In design mode the text block is shown and the content stops taking mouse input; at
            // run time the text block is collapsed.
            if (EnvironmentState == SilverEnvironmentState.Design)
            {
                if(TypedContent.TextBlock != null)
                {
                    TypedContent.TextBlock.Visibility = Visibility.Visible;
                    TypedContent.IsHitTestVisible = false;
                }
            }
            else
            {
                if (TypedContent.TextBlock != null)
                {
                    TypedContent.TextBlock.Visibility = Visibility.Collapsed;
                }
            }

            // Applies the current label styling at start, without waiting for a property change.
            UpdateTypedContent();
        }

        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.List;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "LabelAttributes")
                UpdateTypedContent();
        }

        private void UpdateTypedContent()
        {
            var label = this.LabelAttributes;
            // When the attributes are null, neither the text block nor the list items are
            // restyled.
            if (label != null)
            {
                var fontFamily = new System.Windows.Media.FontFamily(label.FontFamily);
                var fontSize = label.FontSize;
                var fontStyle = label.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                var fontWeight = label.IsBold ? FontWeights.Bold : FontWeights.Normal;
                var foreground = ColorUtilities.GetBrush(label.LabelColor);
                // A null decoration means no underline, so clearing IsUnderlined removes an
                // underline set earlier.
                var textDecorations = label.IsUnderlined ? TextDecorations.Underline : null;
                
                // The text block is styled only when it exists and the content itself is Visible,
                // while the list items below are styled in either case.
                if(TypedContent.TextBlock != null && TypedContent.Visibility == Visibility.Visible)
                {
                    TypedContent.TextBlock.FontFamily = fontFamily;
                    TypedContent.TextBlock.FontSize = fontSize;
                    TypedContent.TextBlock.FontWeight = fontWeight;
                    TypedContent.TextBlock.FontStyle = fontStyle;
                    TypedContent.TextBlock.Foreground = foreground;
                    TypedContent.TextBlock.TextDecorations = textDecorations;
                }

                TypedContent.UpdateCheckBoxListFont(fontFamily, fontSize, fontStyle, fontWeight, foreground, 
                    textDecorations);
            }
        }
    }
}

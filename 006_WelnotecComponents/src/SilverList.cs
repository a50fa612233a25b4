/*
 * A list-box form component whose selection mode follows OutputType: Multiple gives extended
 * selection, and anything else gives single selection. Label attributes are applied directly to
 * the list box's font and color on Initialize and on each LabelAttributes change. Read copies the
 * stored SelectedItemsDataName key into SelectedItemDataName, and the obsolete
 * SelectedItemsDataName property forwards to that same value.
 */
using System;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Properties;
using System.Collections.Generic;
using DecisionsFramework;
using System.Windows.Controls;
using System.ComponentModel;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;

namespace Welnotec.Components
{
    [SilverComponent("List")]
    [ValidationRules]
    public sealed class SilverList : ListBase<ListBox>
    {
        private OutputSelectionType outputType = OutputSelectionType.Single;

        private bool useFormFont = false;
        private LabelAttributes labelAttributes;

        public SilverList()
            : base(new Size(120, 80))
        {
        }
        
        /// <summary>
        /// Runs after the base read, so a value under the SelectedItemsDataName key overrides the
        /// one the base set.
        /// </summary>
        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                this.SelectedItemDataName = stream.GetValue<string>("SelectedItemsDataName");
            }
        }

        /// <summary>
        /// Hidden alias: reads and writes go straight to SelectedItemDataName.
        /// </summary>
        [PropertyHidden]
        [Obsolete("Please use ListBase<T>.SelectedItemDataName instead.")]
        public string SelectedItemsDataName
        {
            get { return SelectedItemDataName; }
            set { SelectedItemDataName = value; }
        }
        
        /// <summary>
        /// A change is only stored and announced. SelectionMode takes it from here only in
        /// Initialize.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Output Type", "Output Data")]
        public OutputSelectionType OutputType
        {
            get
            {
                return this.outputType;
            }
            set
            {
                this.outputType = value;
                this.OnPropertyChanged("OutputType");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, HideWhenEquals = true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                return this.GetLabelAttributes(this.useFormFont, this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }

            set
            {

                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Only Multiple maps to Extended; every other value gives Single.
            this.TypedContent.SelectionMode = this.OutputType == OutputSelectionType.Multiple ? SelectionMode.Extended : SelectionMode.Single;

            this.UpdateTypedContent();
        }

        #region Implementation

        public override OutputSelectionType GetOutputType()
        {
            return this.OutputType;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handles the change first; only LabelAttributes changes restyle the list.
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "LabelAttributes")
                this.UpdateTypedContent();
        }

        /// <summary>
        /// Skipped when no attributes are available. Font settings go onto the list box itself, and
        /// IsUnderlined switches the theme style key.
        /// </summary>
        private void UpdateTypedContent()
        {
            var labelAttributes = this.LabelAttributes;
            if (labelAttributes != null)
            {
                this.TypedContent.FontFamily = new FontFamily(labelAttributes.FontFamily);
                this.TypedContent.FontSize = labelAttributes.FontSize;
                this.TypedContent.Foreground = ColorUtilities.GetBrush(labelAttributes.LabelColor);
                this.TypedContent.FontWeight = labelAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                this.TypedContent.FontStyle = labelAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                ThemeManager.SetStyleKey(this.TypedContent, labelAttributes.IsUnderlined ? "ListBoxWithItemTemplate" : "");
            }
        }

        #endregion
    }
}

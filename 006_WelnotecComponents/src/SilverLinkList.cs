/*
 * A form component that shows items as link rows and, at runtime, turns a click or a selection
 * into taking one outcome path. Items arrive through SetItemsSource as LinkListItem wrappers. A
 * link click or a selection change goes to ProcessOutcome, which stores the item's OriginalSource
 * and asks the runtime form surface to select the outcome path. ProduceData then returns that
 * stored object under SelectedItemDataName for that path. Read collects values found under older
 * stream keys, and ReadComplete copies them onto the current properties after reading ends.
 * Property change notifications re-wire the list's event handlers and restyle it.
 */
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Welnotec.Components
{
    using Welnotec.Controls.Editors;

    [SilverComponent("Link List")]
    public class SilverLinkList : ListBase<LinkListBox>, IReadComplete, ISilverFormOutcomePathProvider
    {
        /// <summary>
        /// Also copied into every LinkListItem by SetItemsSource, and it decides in
        /// OnPropertyChanged whether link clicks or selection changes drive the outcome.
        /// </summary>
        private bool showLinks = true;
        private string linkTitle = "Select";

        /// <summary>
        /// These three fields hold values read from the keys Datas, DataName and
        /// SelectedItemsDataName. Null means the key was absent, and ReadComplete applies only the
        /// non-null ones.
        /// </summary>
        private string[] oldItems = null;
        private string oldInputDataName = null;
        private string oldSelectedItemDataName = null;

        private bool transparentBackground = true;
        private bool noBorder = true;
        private double borderThicknessValue = 1;

        private bool useFormFont = false;

        private string linkCssClass;
        private string itemTextCssClass;

        /// <summary>
        /// The constructor attaches only the selection handler. The link-click handler is attached
        /// only when a ShowLinks change notification reaches OnPropertyChanged.
        /// </summary>
        public SilverLinkList()
            : base(new Size(80, 100))
        {
            TypedContent.SelectionChanged += TypedContent_SelectionChanged;
        }

        #region Implementation

        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue("Datas"))
            {
                // A stored null array becomes an empty array, so ReadComplete still treats the key
                // as present and assigns Items.
                this.oldItems = stream.GetValue<string[]>("Datas") ?? new string[0];
            }

            if (stream.ContainsValue("DataName"))
            {
                // The current InputDataName is passed as the fallback for a stored value that
                // cannot be read.
                this.oldInputDataName = stream.GetValue("DataName", this.InputDataName);
            }

            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                this.oldSelectedItemDataName = stream.GetValue("SelectedItemsDataName", this.SelectedItemDataName);
            }
        }

        /// <summary>
        /// This runs after Read, so the old values overwrite whatever the base read set for Items,
        /// InputDataName and SelectedItemDataName.
        /// </summary>
        void IReadComplete.ReadComplete()
        {
            bool doUpgrade = false;
            if (this.oldItems != null)
            {
                this.Items = this.oldItems;
                doUpgrade = true;
            }

            if (this.oldInputDataName != null)
            {
                this.InputDataName = this.oldInputDataName;
                doUpgrade = true;
            }

            if (this.oldSelectedItemDataName != null)
            {
                this.SelectedItemDataName = this.oldSelectedItemDataName;
                doUpgrade = true;
            }

            // The type is defaulted to string only when at least one old value was applied and no
            // type was read, so a stored Type is kept.
            if (doUpgrade && this.Type == null)
            {
                this.Type = new DecisionsNativeType(typeof(string));
            }

            this.OptionalOnOutputs = new string[0];
            this.RequiredOnOutputs = String.IsNullOrWhiteSpace(this.outcomePathName) ? new string[0] : new string[] { this.outcomePathName };
        }

        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.Single;
        }

        /// <summary>
        /// Computed from OutcomePathName. For example, with no outcome name set and ComponentName
        /// "Links", this yields {"Links"}; the setter discards assignments.
        /// </summary>
        [PropertyHidden]
        public override string[] RequiredOnOutputs
        {
            get
            {
                return String.IsNullOrWhiteSpace(this.OutcomePathName) ? new string[0] : new string[] { this.OutcomePathName };
            }
            set { }
        }

        [PropertyHidden]
        public override string[] OptionalOnOutputs
        {
            get { return new string[0]; }
            set { }
        }

        [PropertyHidden]
        public override string[] NotUsedOnOutputs
        {
            get
            {
                return base.NotUsedOnOutputs;
            }

            set
            {
                base.NotUsedOnOutputs = value;
            }
        }

        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        [PropertyHidden]
        public override bool OutputOnly
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        /// <summary>
        /// Always reports false, and assignments are ignored.
        /// </summary>
        [PropertyHidden]
        public override bool StaticDefaultItem
        {
            get { return false; }
            set { }
        }

        private string outcomePathName;
        [WritableValue]
        [PropertyClassification(4, "Outcome Path Name", "Data")]
        [OutcomePathNameValidation]
        public string OutcomePathName
        {
            // An empty stored name falls back to ComponentName, so this is empty only when both
            // are empty.
            get
            {
                if (String.IsNullOrEmpty(this.outcomePathName))
                    return this.ComponentName;
                else
                    return this.outcomePathName;
            }
            set
            {
                // RequiredOnOutputs is passed as a related name because its value is computed from
                // this property.
                this.ChangeProperty(ref this.outcomePathName, value, "OutcomePathName", "RequiredOnOutputs");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Show Links", "Data")]
        public bool ShowLinks
        {
            get
            {
                return showLinks;
            }
            set
            {
                this.showLinks = value;
                this.OnPropertyChanged("ShowLinks");
            }
        }

        /// <summary>
        /// Shown in the editor only while ShowLinks is true.
        /// </summary>
        [WritableValue]
        [PropertyClassification(11, "Link Title", "Data")]
        [PropertyHiddenByValue("ShowLinks", true, HideWhenEquals = false)]
        public string LinkTitle
        {
            get
            {
                return this.linkTitle;
            }
            set
            {
                this.linkTitle = value;
                this.OnPropertyChanged("LinkTitle");
            }
        }

        /// <summary>
        /// Like LinkTitle and ShowLinks, this is copied into items only by SetItemsSource. Changing
        /// it later leaves existing rows as they were until the source is set again.
        /// </summary>
        private bool richTextFormatting;
        [PropertyClassification(12, "Rich Text Formatting", "Data")]
        [WritableValue]
        public bool RichTextFormatting
        {
            get
            {
                return this.richTextFormatting;
            }
            set
            {
                this.richTextFormatting = value;
                this.OnPropertyChanged("RichTextFormatting");
            }
        }

        [PropertyClassification(0, "Transparent", "View", "Background")]
        [WritableValue]
        public bool TransparentBackground
        {
            get
            {
                return this.transparentBackground;
            }
            set
            {
                this.transparentBackground = value;
                this.OnPropertyChanged("TransparentBackground");
            }
        }

        [PropertyClassification(1, "No Border", "View", "Border")]
        [WritableValue]
        public bool NoBorder
        {
            get
            {
                return this.noBorder;
            }
            set
            {
                this.noBorder = value;
                this.OnPropertyChanged("NoBorder");
            }
        }

        /// <summary>
        /// Hidden while NoBorder is true, because OnPropertyChanged then forces the thickness to
        /// zero.
        /// </summary>
        [PropertyClassification(2, "Border Thickness", "View", "Border")]
        [PropertyHiddenByValue("NoBorder", true, HideWhenEquals = true)]
        [WritableValue]
        public double BorderThicknessValue
        {
            get
            {
                return this.borderThicknessValue;
            }
            set
            {
                this.borderThicknessValue = value;
                this.OnPropertyChanged("BorderThicknessValue");
            }
        }

        private LabelAttributes labelAttributes;
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, HideWhenEquals = true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The result depends on useFormFont as well as the stored attributes, which is why
                // UseFormFont names LabelAttributes as a related property.
                return this.GetLabelAttributes(this.useFormFont, this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [PropertyClassification(15, "Use Form Font", "View")]
        [WritableValue]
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

        /// <summary>
        /// Uses IsNullOrEmpty where RequiredOnOutputs uses IsNullOrWhiteSpace. A name of " "
        /// therefore yields {" "} here but an empty array there.
        /// </summary>
        public string[] PossibleOutcomeNames
        {
            get
            {
                return String.IsNullOrEmpty(this.OutcomePathName) ? new string[0] : new string[] { this.OutcomePathName };
            }
        }

        /// <summary>
        /// The stored value is only kept and reported here. Hidden unless ShowLinks is true.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Link Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ShowLinks", true, HideWhenEquals = false)]
        public string LinkCssClass
        {
            get
            {
                return this.linkCssClass;
            }
            set
            {
                this.linkCssClass = value;
                this.OnPropertyChanged("LinkCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-6, "Item Text Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ItemTextCssClass
        {
            get
            {
                return this.itemTextCssClass;
            }
            set
            {
                this.itemTextCssClass = value;
                this.OnPropertyChanged("ItemTextCssClass");
            }
        }

        /// <summary>
        /// Styling is applied after base initialization, so the list starts with the current label
        /// attributes.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.UpdateTypedContent();
        }

        private void TypedContent_OnLinkClickedEvent(object sender, RoutedEventArgs e)
        {
            // Finds the ListBoxItem for the clicked element. If none is found, or its DataContext
            // is not a LinkListItem, ProcessOutcome receives null.
            var listItem = ((e.OriginalSource != null && e.OriginalSource is DependencyObject) ? ((DependencyObject)e.OriginalSource).GetProvidedStuff<ListBoxItem>() : null);
            // With a null item, ProcessOutcome stores null and still selects the path, so
            // ProduceData then yields no selected value.
            var linkListItem = listItem != null ? listItem.DataContext as LinkListItem : null;
            this.ProcessOutcome(linkListItem);
        }

        private void TypedContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Single selection; only the first added item counts. A change that adds no item only
            // clears the selected item, so no outcome path is taken.
            var link = (e.AddedItems != null && e.AddedItems.Count > 0) ? e.AddedItems[0] as LinkListItem : null;
            if (link != null)
                this.ProcessOutcome(link);
            else
                this.selectedItem = null;
        }

        /// <summary>
        /// The OriginalSource of the last chosen item, which ProduceData reads. It is cleared when
        /// a selection change adds nothing.
        /// </summary>
        private object selectedItem = null;

        /// <summary>
        /// Does nothing outside runtime or when the outcome name is blank. Otherwise it records the
        /// choice and asks the form surface to take the path.
        /// </summary>
        private void ProcessOutcome(LinkListItem link)
        {
            if (this.EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            if (String.IsNullOrWhiteSpace(this.OutcomePathName))
                return;

            // Stored before SelectPath, so the value is already in place when ProduceData is next
            // called.
            this.selectedItem = link != null ? link.OriginalSource : null;

            var surface = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
            if (surface != null)
                surface.SelectPath(this.OutcomePathName, true);
        }

        /// <summary>
        /// Left empty, so no outcome-path issues are added here. The outcome name rule lives in
        /// GetValidationIssues.
        /// </summary>
        protected override void ValidateOutcomePaths(List<ValidationIssue> reasons)
        {
        }

        /// <summary>
        /// Left empty, so incoming data never preselects a row.
        /// </summary>
        public override void SetSelectedItems(Tuple<string, object>[] items)
        {
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public override void SetItemsSource(Tuple<string, object>[] source)
        {
            this.TypedContent.Items.Clear();
            // A null source is treated as empty. Item1 becomes the row text and Item2 is kept as
            // the object handed out on selection.
            foreach (var s in source ?? new Tuple<string, object>[0])
            {
                this.TypedContent.Items.Add(new LinkListItem
                {
                    Text = s.Item1,
                    LinkTitle = this.LinkTitle,
                    ShowLink = this.ShowLinks,
                    ShowRichText = this.RichTextFormatting,
                    OriginalSource = s.Item2
                });
            }
        }

        /// <summary>
        /// Returns an empty dictionary unless the requested path is this component's outcome, a
        /// data name is set and something was chosen. For example, choosing the row for ("A", obj)
        /// with SelectedItemDataName "Picked" gives {"Picked": obj}.
        /// </summary>
        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (outcomePath == OutcomePathName && !String.IsNullOrWhiteSpace(SelectedItemDataName) && this.selectedItem != null)
            {
                data[SelectedItemDataName] = this.selectedItem;
            }
            return data;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "ShowLinks":
                    // Both handlers are removed first so repeated notifications never stack
                    // duplicates. Afterwards exactly one of the two is attached.
                    TypedContent.LinkClickedEvent -= this.TypedContent_OnLinkClickedEvent;
                    TypedContent.SelectionChanged -= this.TypedContent_SelectionChanged;
                    if (ShowLinks)
                        TypedContent.LinkClickedEvent += this.TypedContent_OnLinkClickedEvent;
                    else
                        TypedContent.SelectionChanged += this.TypedContent_SelectionChanged;
                    break;
                case "NoBorder":
                case "BorderThicknessValue":
                    // NoBorder wins: with NoBorder true and BorderThicknessValue 3, the thickness
                    // is still 0.
                    TypedContent.BorderThickness = NoBorder ? new Thickness(0) : new Thickness(BorderThicknessValue);
                    break;
                case "TransparentBackground":
                    TypedContent.Background = TransparentBackground ? new SolidColorBrush(Colors.Transparent) : new SolidColorBrush(Colors.White);
                    break;
                case "OutcomePathName":
                    // PossibleOutcomeNames is computed from the outcome name, so its change is
                    // announced here.
                    base.OnPropertyChanged("PossibleOutcomeNames");
                    break;
                case "LabelAttributes":
                    this.UpdateTypedContent();
                    break;
            }
        }

        /// <summary>
        /// Fatal only when links are shown and both the outcome name and ComponentName are blank,
        /// since OutcomePathName falls back to ComponentName.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());
            if (this.ShowLinks && String.IsNullOrWhiteSpace(this.OutcomePathName))
                issues.Add(new ValidationIssue(this, "Outcome path name is required", "Outcome path name is required when links enabled", BreakLevel.Fatal, "OutcomePathName"));

            return issues.ToArray();
        }

        /// <summary>
        /// Does nothing when no label attributes are available. Otherwise the underline flag picks
        /// the list style key, and a new item container style, built on the themed item style,
        /// carries font, weight, slant and color. Each call replaces the previous style outright.
        /// </summary>
        private void UpdateTypedContent()
        {
            var labelAttributes = this.LabelAttributes;
            if (labelAttributes != null)
            {
                ThemeManager.SetStyleKey(this.TypedContent, labelAttributes.IsUnderlined ? "LinkListBoxWithUnderline" : "LinkListBox");

                var listBoxItemStyle = ThemeManager.Instance.GetStyle("ListBoxtemStyleNoHighlighting");
                var itemStyle = new Style();
                itemStyle.TargetType = typeof(ListBoxItem);
                itemStyle.BasedOn = listBoxItemStyle;
                itemStyle.Setters.Add(new Setter(Control.FontFamilyProperty, new FontFamily(labelAttributes.FontFamily)));
                itemStyle.Setters.Add(new Setter(Control.FontSizeProperty, labelAttributes.FontSize));
                itemStyle.Setters.Add(new Setter(Control.FontWeightProperty, labelAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal));
                itemStyle.Setters.Add(new Setter(Control.FontStyleProperty, labelAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal));
                itemStyle.Setters.Add(new Setter(Control.ForegroundProperty, ColorUtilities.GetBrush(labelAttributes.LabelColor)));
                TypedContent.ItemContainerStyle = itemStyle;
            }
        }

        #endregion
    }
}

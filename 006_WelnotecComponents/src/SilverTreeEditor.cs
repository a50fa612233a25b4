/*
 * Provides a list-based form component that stands for a tree view. In the designer it shows a
 * bordered "[Tree View]" placeholder; at runtime and in preview it shows only a message saying the
 * tree is available in the HTML portal. Its properties set static or data-bound nodes, expansion
 * defaults, the item type and a CSS class. SetItemsSource and SetSelectedItems keep items and
 * selection on a private ListBox that this class never places into TypedContent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Flow.Mapping;

namespace Welnotec.Components
{
    public class SilverTreeEditor : ListBase<ContentControl>
    {

        #region Properties

        bool staticListItems = false;

        string text;

        bool expanded;

        string[] items;

        string inputDataName;

        /// <summary>
        /// Items default to the native string type.
        /// </summary>
        DecisionsType type = new DecisionsNativeType(typeof(string));

        int layerToExpand;

        string cssClass;

        /// <summary>
        /// Controls whether the tree starts expanded; LayerToExpand depends on it through its
        /// PropertyHiddenByValue attribute.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Start Expanded", new string[] { "Output Data" })]
        public bool Expanded
        {
            get
            {
                return expanded;
            }
            set
            {
                expanded = value;
                OnPropertyChanged("Expanded");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Layers To Expand Default", new string[] { "Output Data" })]
        [PropertyHiddenByValue("Expanded", true, false)]
        public int LayerToExpand
        {
            get
            {
                return layerToExpand;
            }
            set
            {
                layerToExpand = value;
                OnPropertyChanged("LayerToExpand");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Static Input", new string[] { "Input Data" })]
        public override bool StaticListItems
        {
            get
            {
                return staticListItems;
            }
            // Turning static input off clears the static node list and the static default item.
            // InputData is raised either way because the data input changes with this choice.
            set
            {
                staticListItems = value;
                if (!staticListItems)
                {
                    // Assigning null stores an empty array through the Items setter.
                    Items = null;
                    StaticDefaultItem = false;
                }
                OnPropertyChanged("StaticListItems");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Tree Nodes", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, false)]
        public override string[] Items
        {
            get
            {
                // Never returns null; an unset list reads as an empty array.
                return items??new string[0];
            }
            set
            {
                // Every entry is trimmed and null entries become empty strings, so { " A ", null }
                // is stored as { "A", "" }. A null value is stored as an empty array.
                ChangeProperty(ref items, (value??new string[0]).Select(x => (x??string.Empty).Trim()).ToArray(), "Items");
            }
        }

        [PropertyHidden]
        public override bool StaticDefaultItem
        {
            get;
            set;
        }

        [PropertyHidden]
        public override string DisplayField
        {
            get;
            set;
        }

        [PropertyHidden]
        [WritableValue]
        public override DecisionsType Type
        {
            get
            {
                return type;
            }
            set
            {
                // The ChangeProperty call also names InputData and OutcomeScenarios, since both
                // depend on the item type.
                ChangeProperty(ref type, value, "Type", "InputData", "OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Data Name", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        public override string InputDataName
        {
            get
            {
                return inputDataName;
            }
            set
            {
                ChangeProperty(ref inputDataName, value, "InputDataName", "InputData");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        #endregion

        /// <summary>
        /// Placeholder text used in design mode; kept sized to the content area.
        /// </summary>
        TextBlock tb = new TextBlock();

        ListBox box = new ListBox();

        public SilverTreeEditor()
            : base(new Size(150, 150))
        {

        }

        /// <summary>
        /// The size handler is hooked in every mode, but only design mode puts tb on screen. At
        /// that point ActualHeight and ActualWidth may still be zero before layout, and the
        /// SizeChanged handler corrects them later.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            TypedContent.SizeChanged += new SizeChangedEventHandler(TypedContent_SizeChanged);
            if (IsInRuntimeMode || IsInPreviewMode) TypedContent.Content = "Tree View is only available in HTML portal";

            if (IsInDesignMode)
            {
                var Border = new Border();
                // A light blue border one pixel wide marks the component's area on the design
                // surface.
                Border.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 135, 206, 250));
                Border.BorderThickness = new Thickness(1);
                Border.VerticalAlignment = VerticalAlignment.Stretch;
                Border.HorizontalAlignment = HorizontalAlignment.Stretch;
                TypedContent.Content = Border;
                tb.HorizontalAlignment = HorizontalAlignment.Stretch;
                tb.VerticalAlignment = VerticalAlignment.Stretch;
                tb.Text = "[Tree View]";
                Border.Child = tb;
                tb.Height = TypedContent.ActualHeight;
                tb.Width = TypedContent.ActualWidth;
            }
        }

        void TypedContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            tb.Height = TypedContent.ActualHeight;
            tb.Width = TypedContent.ActualWidth;
        }

        string[] lastSetValue = null;

        /// <summary>
        /// Reports its output as an event.
        /// </summary>
        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.Event;
        }

        bool isFirstConsume = true;
        /// <summary>
        /// The ListBox shows each tuple's Item1 text; Item2 carries the value.
        /// </summary>
        public override void SetItemsSource(Tuple<string, object>[] source)
        {
            box.DisplayMemberPath = "Item1";
            box.ItemsSource = source;
        }

        /// <summary>
        /// Matches requested items to source items by Item1 text alone. With multiple selection it
        /// switches the box to Extended mode, clears it, and adds the first source match for each
        /// requested item. With single selection it selects the first match and returns, or clears
        /// the selection when nothing matches. A null items argument counts as empty. For example,
        /// with source [("a",1),("b",2)], a request of [("b",9)] selects ("b",2).
        /// </summary>
        public override void SetSelectedItems(Tuple<string, object>[] items)
        {
            bool isSingleSelect = IsSingleSelect;
            if (!isSingleSelect)
            {
                if (box.SelectionMode != SelectionMode.Extended)
                    box.SelectionMode = SelectionMode.Extended;
                box.SelectedItems.Clear();
            }
            // Before SetItemsSource has run, or with any other source type, this is null, so
            // nothing matches and single selection is cleared.
            var boxItems = box.ItemsSource as System.Collections.Generic.IEnumerable<Tuple<string, object>>;
            if (boxItems != null)
            {
                foreach (Tuple<string, object> itemToFind in (items ?? new Tuple<string, object>[0]))
                {
                    foreach (Tuple<string, object> itemToSelect in boxItems)
                    {
                        if (itemToFind.Item1 == itemToSelect.Item1)
                        {
                            if (isSingleSelect)
                            {
                                box.SelectedItem = itemToSelect;
                                return;
                            }
                            else
                            {
                                box.SelectedItems.Add(itemToSelect);
                                break;
                            }
                        }
                    }
                }
            }
            // Reached in single-select mode only when no match returned early.
            if (isSingleSelect) box.SelectedItem = null;
        }
    }
}

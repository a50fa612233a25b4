using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Forms;
using Welnotec.Editors;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Components.Page.Charts {
    /// <summary>
    /// Extends the LabeledEditorBase for a combobox that has access to the available ChartParts
    /// located within the ISilverFormSurface. Casts the selected SilverFormComponent into a ChartPart 
    /// then inserts its ComponentId into the value.
    /// </summary>
    public class ChartPartPicker : LabeledEditorBase {

        public ChartPartPicker(){
            // The list is given to the combo before it is filled; it is only filled once, in
            // OnLoaded, before the combo is shown, so no change notification is needed.
            availableParts = new List<Tuple<Guid, string>>();

            combo = new SilverComboBox {
                IsEnabled = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
           
            combo.ItemsSource = availableParts;
            combo.DisplayMemberPath = "Item2";
            combo.SelectionChanged += OnComboSelectionChanged;

            Loaded += OnLoaded;
        }

        private SilverComboBox combo;
        private List<Tuple<Guid, string>> availableParts;

        public override PropertyEditorLabelPlacement LabelPlacement {
            get { return PropertyEditorLabelPlacement.Left; }
        }
        /// <summary>
        /// Reads the current value and sets it as the selected item in the combo.
        /// </summary>
        public override void ReadValue() {
            // Stays disabled until OnLoaded finds at least one part, so reads before loading
            // change nothing.
            if (!combo.IsEnabled)
                return; // the combobox is disabled, there are no available parts or something else went wrong.

            try {
                // Detached while selecting so that reflecting the stored value does not write it
                // back through SetValue.
                combo.SelectionChanged -= OnComboSelectionChanged;

                // retrieve the stored ComponentId and select the matching part
                Guid value = GetValue<Guid>(false);
                // An id with no matching part, including Guid.Empty, clears the selection.
                combo.SelectedItem = availableParts.FirstOrDefault(item => item.Item1 == value);
            }
            finally {
                combo.SelectionChanged += OnComboSelectionChanged;
            }
        }
        /// <summary>
        /// Populates the available chart parts after the initial loading of the editor.
        /// Removes the OnLoaded eventhandler from further load events.
        /// </summary>
        /// <param name="sender">The ChartPartPicker LabelEditor</param>
        /// <param name="e">Routed event args of signature RoutedEventHandler</param>
        private void OnLoaded(object sender, RoutedEventArgs e){
            // Detached at once so reloading the editor, for instance after being moved in the
            // tree, does not add the parts a second time.
            Loaded -= OnLoaded;

            // get available parts so we can fill the combo
            ISilverFormSurface silverFormSurface = this.GetProvidedStuff<ISilverFormSurface>();
            if (silverFormSurface != null){
                availableParts.AddRange(silverFormSurface
                    .FilterChildren<ChartPart>()
                    .Where(item => !IsExcludedChartPartType(item)) // skip legacy and unsupported components
                    .Select(item => new Tuple<Guid, string>(item.ComponentId, item.ComponentName)));
            }

            // Finish initial setup and read the current value into the editor
            combo.IsEnabled = availableParts.Count > 0;
            // Runs after IsEnabled is set, since ReadValue does nothing while the combo is
            // disabled.
            ReadValue();
            // set the content
            Content = combo;
        }
        /// <summary>
        /// Removes legacy and unsupported components from the selectable list.
        /// GaugesChartPart, WinLooseBarsChartPart, CounterChartPart, and CountersChartPart are
        /// the chart parts that are excluded.
        /// </summary>
        /// <param name="chartPart">The ChartPart being compared</param>
        /// <returns>Whether or not the ChartPart is excluded</returns>
        private bool IsExcludedChartPartType(ChartPart chartPart){
            // Subtype checks, so any class deriving from one of these four is excluded as well.
            return ( chartPart is GaugesChartPart //DDial
                || chartPart is WinLooseBarsChartPart //Bargraph
                || chartPart is CounterChartPart || chartPart is CountersChartPart //Counters
            );
        }
        /// <summary>
        /// Handler for setting the new selection's value.
        /// </summary>
        /// <param name="sender">The SilverComboBox</param>
        /// <param name="e">Event Args of SelectionChangedEventArgs</param>
        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Ignores selection changes raised while the combo is disabled, such as before the
            // parts are loaded.
            if (!combo.IsEnabled)
                return;

            SetValue();
        }
        /// <summary>
        /// Sets the value based on the SilverComboBox's SelectedItem
        /// </summary>
        private void SetValue(){
            var selected = combo.SelectedItem as Tuple<Guid, string>;
            // Clearing the selection stores Guid.Empty rather than leaving the old id.
            SetValue(selected != null ? selected.Item1 : Guid.Empty);
        }
    }
}

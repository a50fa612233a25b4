using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI;
using System.Collections.Generic;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;

namespace Welnotec.Editors
{
	/// <summary>
	/// An editor used to select one of the folder entity types known to the system.
	/// </summary>
	public class TypeEditor : LabeledEditorBase {
        private SilverComboBox comboBox;
		
        /// <summary>
        /// Creates a new instance of the comboBox and asynchronously reads the folder data types
        /// </summary>
		public TypeEditor() {
			this.comboBox = new SilverComboBox();
			this.Content = this.comboBox;
            // Types are fetched off the UI thread and the combo is filled back on it.
            SilverDispatcher.SafeSend(() =>
            {
                var types = new List<string>();
                string[] classes = SilverServices.DataStructureService.GetAllFolderEntityTypes(SilverServices.Context);
                foreach (var clss in classes)
                {
                    // Only the part after the last dot is kept, e.g. "A.B.Customer" becomes
                    // "Customer"; types sharing that final name show up more than once.
                    var individualClassParts = clss.Split('.');
                    types.Add(individualClassParts[individualClassParts.Length - 1]);
                }
                SilverDispatcher.Send(() =>
                {
                    comboBox.ItemsSource = types;

                    // The handler is attached only after the first item is selected, so this
                    // default selection is not written to the value.
                    if (types.Count > 0)
                        comboBox.SelectedIndex = 0;

                    comboBox.SelectionChanged += this.OnComboBoxSelectionChanged;
                });
               
            });
		}

		/// <summary>	
		/// Left label type, the editor will be below the label (narrower labels)
		/// </summary>
		public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement {
			get {
				return NorbeTix.UI.Core.PropertyEditorLabelPlacement.Left;
			}
		}

		/// <summary>
		/// Writes the selected type to the backing object
		/// </summary>
		private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
			this.SetValue(this.comboBox.SelectedItem);
		}

		/// <summary>
		/// Reads the value from the backing object into the editor
		/// </summary>
		public override void ReadValue() {
			// A read before the types have loaded finds no matching item, so that selection is
			// lost when the list arrives and picks item 0.
			string type = this.GetValue<string>();
			this.comboBox.SelectedItem = type;
		}
	}
}

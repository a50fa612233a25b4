using System;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors
{
    /// <summary>
    /// Drop-down editor for a string property: the choices come from GetSource, by default the
    /// "values" editor configuration, and picking one writes it as the value.
    /// </summary>
    public class DropDownEditor : LabeledEditorBase
    {
        protected ComboBox combo;

        public DropDownEditor()
        {
            combo = new ComboBox();
            combo.Style = EditorsResources.DropDownEditorStyle;
            Content = combo;
        }

        /// <summary>
        /// The full list of choices for the property.
        /// </summary>
        public virtual string[] GetSource(IContextProvider provider, PropertyNodeInformation context)
        {
            return provider.GetEditorConfigurationValue<string[]>(context.NodePath, "values");
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            combo.ItemsSource = GetSource(provider, context);
            combo.SelectionChanged += OnSelectionChanged;
            base.Initialize(provider, context);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A read in progress sets the selection itself; only user picks are written.
            if (isReading)
                return;
            string value = combo.SelectedItem as string;
            if (GetValue<string>() != value)
                SetValue(value);
        }

        private bool isReading;

        public override void ReadValue()
        {
            if (IsDuringSet)
                return;
            try
            {
                isReading = true;
                combo.SelectedItem = GetValue<string>();
            }
            finally
            {
                isReading = false;
            }
        }

        /// <summary>
        /// The choices are fetched again when the configuration changes, and the value reselected.
        /// </summary>
        public override void ConfigurationDataChanged()
        {
            base.ConfigurationDataChanged();
            string[] source = GetSource(this.context.ContextProvider, this.context.EditorContext);
            if (!ArrayUtilities.AreEqual<string>(source, combo.ItemsSource as string[]))
            {
                isReading = true;
                combo.ItemsSource = source;
                isReading = false;
                ReadValue();
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                combo.SelectionChanged -= OnSelectionChanged;
            base.Dispose(isDisposing);
        }
    }
}

using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Controls.Editors;

namespace Welnotec.Editors
{
    /// <summary>
    /// Radio button list for a string property: one button per choice of the "values" editor
    /// configuration; the chosen one is the value.
    /// </summary>
    public class RadioListEditor : ChoiceListEditor
    {
        public RadioListEditor() : base(new RadioButtonList()) { }

        protected override void ReadChoices() { List.SelectedItem = GetValue<string>(); }

        protected override void WriteChoices() { SetValue(List.SelectedItem as string); }
    }

    /// <summary>
    /// A list editor whose items are the choices of the "values" editor configuration; ReadChoices
    /// shows the value, WriteChoices sets it from the user's selection.
    /// </summary>
    public abstract class ChoiceListEditor : LabeledEditorBase
    {
        protected readonly ListBox List;
        private bool isReading;

        protected ChoiceListEditor(ListBox list)
        {
            List = list;
            list.SelectionChanged += (sender, e) => { if (!isReading) WriteChoices(); };
            Content = list;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            List.ItemsSource = provider.GetEditorConfigurationValue<string[]>(context.NodePath, "values");
            base.Initialize(provider, context);
        }

        public override void ReadValue()
        {
            if (IsDuringSet)
                return;
            isReading = true;
            try
            {
                ReadChoices();
            }
            finally
            {
                isReading = false;
            }
        }

        protected abstract void ReadChoices();

        protected abstract void WriteChoices();
    }
}

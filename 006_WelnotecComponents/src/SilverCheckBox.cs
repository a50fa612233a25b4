/*
 * Makes a check box a form input whose value is a nullable bool. The constructor shows the label
 * and routes all three check events to one handler, which reports a new value only at runtime.
 * Text and IsThreeState write through to the inner control. When IsThreeState is off, GetValue and
 * SetValue fold an unknown (null) state into false, so the flow sees only true or false.
 */
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
    /// <summary>
    /// Check box form input. Its value is true or false, or null (unknown) when Is Three State is
    /// on; the flow sees a three-state value only then.
    /// </summary>
    [SilverComponent("Check Box")]
    public class SilverCheckBox : DataContentBase<CheckBox, bool?>
    {
        /// <summary>
        /// The constructor shows this starting label before any Text is set.
        /// </summary>
        private string text = "Check Box";
        private bool isThreeState;

        public SilverCheckBox()
            : base(new Size(100, 20))
        {
            TypedContent.Content = text;
            TypedContent.VerticalAlignment = VerticalAlignment.Center;
            // Checked, Unchecked and Indeterminate share one handler, so every state change,
            // including one into the unknown state, is reported the same way.
            TypedContent.Checked += OnTypedContentChanged;
            TypedContent.Unchecked += OnTypedContentChanged;
            TypedContent.Indeterminate += OnTypedContentChanged;
        }

        [WritableValue]
        [PropertyClassification(1, "Text", ComponentConstants.DATA_CATEGORY)]
        public string Text
        {
            get { return text; }
            set
            {
                ChangeProperty(ref text, value, "Text");
                TypedContent.Content = text;
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Is Three State", ComponentConstants.DATA_CATEGORY)]
        public bool IsThreeState
        {
            get { return isThreeState; }
            set
            {
                // Changing IsThreeState also reports InputData and OutcomeScenarios as changed, so
                // anything bound to those names refreshes once the value can or can no longer be
                // null.
                ChangeProperty(ref isThreeState, value, "IsThreeState", "InputData", "OutcomeScenarios");
                TypedContent.IsThreeState = isThreeState;
            }
        }

        private void OnTypedContentChanged(object sender, RoutedEventArgs e)
        {
            // Clicks in the designer or preview change the box but push no value to the flow.
            if (EnvironmentState == SilverEnvironmentState.Runtime)
                CheckNewValue();
        }

        /// <summary>
        /// Without three states an unknown value reads as false.
        /// </summary>
        protected override bool? GetValue()
        {
            bool? value = TypedContent.IsChecked;
            // With IsThreeState off and IsChecked null, null == true is false, so false is
            // returned.
            return IsThreeState ? value : value == true;
        }

        protected override void SetValue(bool? value)
        {
            // Setting null on a two-state box checks nothing: null == true gives false.
            TypedContent.IsChecked = IsThreeState ? value : value == true;
        }
    }
}

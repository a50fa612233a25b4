/*
 * Binds a check box to a boolean property value. ReadValue copies the stored value into the box,
 * and the box's Checked, Unchecked and Indeterminate events write true, false or null back through
 * SetValue. A flag raised during ReadValue keeps the events that this copy fires from being
 * written back as edits. NullableBoolEditor only switches on the third, indeterminate state, so
 * users can pick null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Properties;
using System.IO.IsolatedStorage;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI;
using System.Net.NetworkInformation;
using NorbeTix.UI.Controls;
using DecisionsFramework.Data.ORMapper;
using System.Windows.Browser;

namespace Welnotec.Editors
{
    public class BoolEditor : LabeledEditorBase
    {
        private CheckBox check;
        /// <summary>
        /// True only while ReadValue assigns IsChecked; all three handlers return early while it is
        /// set.
        /// </summary>
        private bool isSettingValue = false;

        public BoolEditor(): base()
        {
            check = new CheckBox();
            ThemeManager.SetStyleKey(check, "CheckBox");

            check.Style = EditorsResources.CheckBoxEditorStyle;

            Content = check;

            check.Checked += OnChecked;
            check.Unchecked += OnUnchecked;
            check.Indeterminate += OnIndeterminate;
        }

        /// <summary>
        /// When false, user clicks cycle only between checked and unchecked, so null cannot be
        /// chosen from the box.
        /// </summary>
        protected bool IsThreeState
        {
            get { return check.IsThreeState; }
            set { check.IsThreeState = value; }
        }

        public override void ReadValue()
        {
            try
            {
                isSettingValue = true;
                var value = this.GetValue();

                // A null value shows the box as indeterminate. A value that is not a bool makes
                // this cast throw, and the finally still clears the flag.
                check.IsChecked = (bool?)value;
            }
            finally
            {
                isSettingValue = false;
            }
        }

        void OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (isSettingValue)
                return;

            SetValue(false);
        }

        void OnChecked(object sender, RoutedEventArgs e)
        {
            if (isSettingValue)
                return;

            SetValue(true);
        }

        void OnIndeterminate(object sender, RoutedEventArgs e)
        {
            if (isSettingValue)
                return;

            SetValue(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Unhooking the handlers stops the check box from calling SetValue on a disposed
                // editor.
                check.Checked -= OnChecked;
                check.Unchecked -= OnUnchecked;
                check.Indeterminate -= OnIndeterminate;
            }

            base.Dispose(isDisposing);
        }
    }

    public class NullableBoolEditor : BoolEditor
    {
        public NullableBoolEditor() : base()
        {
            IsThreeState = true;
        }
    }
}

/*
 * Edits a date property with a calendar and handles four shapes of value: DateTime or the
 * framework Date type, each nullable or not. Initialize reads IsDate and IsNullable from the
 * editor configuration. ReadValue may widen or override these flags from the runtime value,
 * replaces a minimum-date value with the current date and saves it, then shows the value.
 * ValueChanged converts the calendar selection into the chosen shape and stores it; for
 * non-nullable shapes, an empty selection rewrites the current value instead of clearing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors
{
    /// <summary>
    /// Editor for DateTime objects.
    /// Editor for Date objects.
    /// </summary>
    public class CalendarEditor : LabeledEditorBase
    {
        /// <summary>
        /// ReadValue can switch this on when the stored value is null, but never switches it off.
        /// </summary>
        private bool isNullable;
        private bool isDateType;
        private readonly Calendar picker;

        public CalendarEditor()
        {
            picker = new Calendar();

            picker.HorizontalAlignment = HorizontalAlignment.Left;


            picker.SelectedDatesChanged += ValueChanged;

            Content = picker;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            this.isDateType = provider.GetEditorConfigurationValue<bool>(context.NodePath, "IsDate");
            this.isNullable = provider.GetEditorConfigurationValue<bool>(context.NodePath, "IsNullable");
            base.Initialize(provider, context);
        }

        private void ValueChanged(object sender, RoutedEventArgs e)
        {
            if (this.isDateType)
            {
                if (this.isNullable)
                {
                    this.SetValue(picker.SelectedDate.HasValue ? new Date(picker.SelectedDate) : null);
                }
                else
                {
                    // With nothing selected, the current value is written back unchanged, so a
                    // non-nullable Date is never cleared.
                    if (picker.SelectedDate.HasValue)
                        this.SetValue(new Date(picker.SelectedDate.Value));
                    else
                        this.SetValue(this.GetValue());
                }
            }
            else
            {
                if (this.isNullable)
                {
                    this.SetValue(picker.SelectedDate);
                }
                else
                {
                    this.SetValue(picker.SelectedDate.HasValue ? picker.SelectedDate.Value : (DateTime)this.GetValue());
                }
            }
        }

        public override void ReadValue()
        {
            var control = this.GetValue();
            if (control == null)
            {
                // A null value means the property accepts null, so later clears in ValueChanged
                // store null instead of keeping the old value.
                isNullable = true;
                picker.SelectedDate = control as DateTime?;
            }
            else if (control is Date)
            {
                var value = control as Date;
                // DateTime.MinValue is treated as unset. For example, a Date holding it becomes
                // today's date at midnight and is saved before it is shown.
                if (value != null && value.Value != null && value.Value.Value == DateTime.MinValue)
                {
                    value = new Date(DateTime.Now.Date);
                    this.SetValue(value);
                }

                picker.SelectedDate = value.Value;
            }
            else
            {
                var type = control.GetType();
                isNullable = isNullable || (type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)));
                // Any non-null value that is not a Date is handled as a DateTime, which overrides
                // the IsDate setting.
                isDateType = false;
                if (Convert.ToDateTime(control) == DateTime.MinValue)
                {
                    // Unlike the Date branch, this keeps the current time of day instead of
                    // midnight.
                    control = DateTime.Now;
                    SetValue(control);
                }
                picker.SelectedDate = control as DateTime?;
            }
        }

    }
}

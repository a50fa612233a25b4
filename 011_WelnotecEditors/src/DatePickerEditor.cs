/*
 * Property grid editor that edits either a DateTime or the framework's Date type through a date
 * picker. The IsDate and IsNullable settings read in Initialize decide two things in ValueChanged:
 * whether a Date or a DateTime is written, and whether a cleared picker writes null or keeps the
 * stored value. ReadValue loads the picker, adjusts both flags from the stored value's runtime
 * type and replaces MinValue with now. A value is written only when focus is lost, the calendar
 * closes or the picker submits with a date that differs from the one captured on focus or when the
 * calendar opened.
 */
using System.Windows;
using DecisionsFramework.Design.Properties.Attributes;
using Welnotec.Editors.Controls;
using System;
using System.Windows.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Data.DataTypes;

namespace Welnotec.Editors
{
    public class DatePickerEditor : LabeledEditorBase
    {
        private readonly DecisionsDatePicker picker;
  
        private bool isNullable;
        private bool isDateType;
        /// <summary>
        /// Date captured on focus or when the calendar opens. If focus arrives on 3 May and leaves
        /// on 3 May, nothing is written.
        /// </summary>
        DateTime? temp = null;

        private string dateTimeFormat;

        public DatePickerEditor()
        {
            picker = new CustomDatePicker();
            picker.SelectedDateChanged += TypedContent_SelectedDateChanged;
            picker.TextBoxStyle = EditorsResources.TextBoxDatePickerStyle;
            picker.GotFocus += (sender, e) => temp = picker.SelectedDate;
            picker.LostFocus += (sender, e) => { if (picker.SelectedDate != temp) ValueChanged(sender, e); };
            picker.CalendarOpened += (sender, e) => temp = picker.SelectedDate;
            picker.CalendarClosed += (sender, e) => { if (picker.SelectedDate != temp) ValueChanged(sender, e); };
            picker.OnSubmit += (sender, e) => { if (picker.SelectedDate != temp) ValueChanged(sender, e); };
            Content = picker;
            // The format from GetDateFormat is used to rewrite the picker text each time a
            // non-null date is selected.
            this.dateTimeFormat = DecisionsDatePicker.GetDateFormat();
        }

        void TypedContent_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            var datePicker = sender as DatePicker;
            if (datePicker == null || datePicker.SelectedDate == null) return;

            var value = datePicker.SelectedDate.Value;

            datePicker.Text = value.ToString(dateTimeFormat);
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            // Missing settings read as false, which gives a non-nullable DateTime editor unless
            // ReadValue changes the flags.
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
                    // A cleared picker writes null when the property is nullable.
                    SetValue(picker.SelectedDate.HasValue ? new Date(picker.SelectedDate) : null);
                }
                else
                {
                    if (picker.SelectedDate.HasValue)
                        SetValue(new Date(picker.SelectedDate.Value));
                    else
                        SetValue(GetValue());
                }
            }
            else
            {
                if (this.isNullable)
                {
                    SetValue(picker.SelectedDate);
                }
                else
                {
                    // A cleared non-nullable picker writes the stored DateTime back.
                    SetValue(picker.SelectedDate.HasValue ? picker.SelectedDate.Value : (DateTime)GetValue());
                }
            }
        }

        public override void ReadValue()
        {
            object value = GetValue();
            if (value == null)
            {
                // A null stored value marks the editor as nullable even when the setting said
                // otherwise, and the picker is cleared.
                isNullable = true;
                picker.SelectedDate = value as DateTime?;
            }
            else
            {
                if (value is Date)
                {
                    Date date = (Date) value;
                    // A Date holding MinValue becomes today's date with no time part and is
                    // written back. A Date with no value clears the picker.
                    if (date != null && date.Value.HasValue && date.Value == DateTime.MinValue)
                    {
                        date = new Date(DateTime.Now.Date);
                        SetValue(date);
                    }
                    picker.SelectedDate = date.Value;

                }
                else
                {
                    Type type = value.GetType();
                    isNullable |= type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof (Nullable<>));
                    // Any stored value other than a Date switches writes to DateTime. A MinValue
                    // here is replaced by DateTime.Now, including the time of day.
                    isDateType = false;
                    if (Convert.ToDateTime(value) == DateTime.MinValue)
                    {
                        value = DateTime.Now;
                        SetValue(value);
                    }
                    picker.SelectedDate = value as DateTime?;
                }
            }
        }
    }
}

/*
 * Property grid editor for a DateTime, or a nullable DateTime, edited through a
 * CompactDateTimePicker. Initialize and ReadValue decide whether the property may hold null. Every
 * picker change is written back with SetValue. A counter of these writes makes the matching later
 * ReadValue calls return early, so the editor does not reload a value it just wrote.
 */
using System.Collections.Generic;
using System.Windows;
using System;

using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    public class DateAndTimeEditor : LabeledEditorBase
    {
        private readonly CompactDateTimePicker picker;
        
        private bool isNullable = false;
        private bool isNullableDefined = false;
        
        /// <summary>
        /// Counts pending self-made writes. Each SetValue here adds one, and each later ReadValue
        /// uses one up and returns without touching the picker.
        /// </summary>
        private uint setCount = 0;

        public DateAndTimeEditor()
        {
            picker = new CompactDateTimePicker();
            picker.DateTimeChanged += DateTimeSelectedDateTimeChanged;
            Content = picker;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            // An explicit IsNullable setting wins; without it ReadValue takes a null value to mean
            // the property is nullable.
            IDictionary<string, object> config = provider.GetEditorConfigurationValue(context.NodePath);
            if (config != null && config.Keys != null && config.Keys.Contains("IsNullable"))
            {
                isNullable = provider.GetEditorConfigurationValue<bool>(context.NodePath, "IsNullable");
                isNullableDefined = true; 
            }
            else
            {
                isNullableDefined = false;              
            }
            base.Initialize(provider, context);
        }
        public override void ReadValue()
        {
            if (setCount > 0)
            {
                --setCount;
                return;
            }
            object value = GetValue();
            if (value != null)
            {
                if (!isNullableDefined)
                {
                    Type type = value.GetType();
                    isNullable |= type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
                }
                // A MinValue, such as an unset DateTime, is replaced by the current date and time
                // and written back. The counter is raised first, so the ReadValue that follows is
                // skipped.
                if (Convert.ToDateTime(value) == DateTime.MinValue)
                {
                    value = DateTime.Now;
                    ++setCount;
                    SetValue(value);
                }
            }
            else if (!isNullableDefined)
            {
                // A boxed DateTime? reads as a plain DateTime, so only a null value shows that the
                // property takes null.
                isNullable = true;
            }
            picker.SelectedDateTime = value as DateTime?;
        }

        void DateTimeSelectedDateTimeChanged(object sender, EventArgs e)
        {
            // Nullable properties take the picker value as it is, including null when the picker
            // is cleared.
            if (isNullable)
            {
                ++setCount;
                SetValue(picker.SelectedDateTime);
            }
            else
            {
                ++setCount;
                // When the property is not nullable, clearing the picker writes the stored value
                // back, so the property never receives null.
                SetValue(picker.SelectedDateTime.HasValue ? picker.SelectedDateTime.Value : GetValue());
            }
        }
    }
}

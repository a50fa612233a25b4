using System.Linq;
using System.Windows;
using System.Reflection;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;

namespace Welnotec.Controls.ReportDesigner
{
    public static class Extenders
    {
        #region Value getter & setters 
        /// <summary>
        /// Get the value for the fieldName from  ReportRow
        /// </summary>
        /// <param name="row">the current row</param>
        /// <param name="fieldName">the name of the field to get the value</param>
        /// <returns>a value object or null if the field name is invalid</returns>
        public static object GetValue(this ReportRow row, string fieldName)
        {

            if (row == null || string.IsNullOrWhiteSpace(fieldName))
                return null;

            // A row with null Data is treated as having no fields. The first pair with a matching
            // name wins, compared by ordinal, case-sensitive string equality.
            DataPair dp = (row.Data??new DataPair[0]).FirstOrDefault(pair => pair.Name == fieldName);

            return dp == null ? null : dp.OutputValue;
        }

        /// <summary>
        /// Get the value of a field withing a row object with a specif type
        /// </summary>
        /// <typeparam name="T">The type of the object to return</typeparam>
        /// <param name="row">The row where the row item resides</param>
        /// <param name="fieldName">The name of the field</param>
        /// <returns>An object of the T type</returns>
        public static T GetValue<T>(this ReportRow row, string fieldName)
        {
            if (row == null || string.IsNullOrWhiteSpace(fieldName))
                return default(T);

            object value = row.GetValue(fieldName);

            // A value of another type returns default(T) instead of throwing, so for value types a
            // missing field and a stored zero or false look the same.
            return value is T ? (T)value : default(T);
        }



        /// <summary>
        /// Get the value for the fieldName from any object, using reflection
        /// </summary>
        /// <param name="data">the current data object</param>
        /// <param name="fieldName">the name of the field for finding the value</param>
        /// <returns>The value object or null if no value for the field found</returns>
        public static object GetValue(this object data, string fieldName)
        {
            PropertyInfo pi;
            return GetValue(data, fieldName, out pi);
        }

        /// <summary>
        /// Get the value for the fieldName from any object using reflection and also return the reflection PropertyInfo object
        /// </summary>
        /// <param name="data">The current data object</param>
        /// <param name="fieldName">The field to get the value</param>
        /// <param name="pi">Out the PropertyInfo object reference</param>
        /// <returns>The value object or null of nothing found</returns>
        public static object GetValue(this object data, string fieldName, out PropertyInfo pi)
        {
            pi = null;
            if (data == null || string.IsNullOrWhiteSpace(fieldName))
                return null;


            object value = null;
            // Only public instance properties are found, and names are case-sensitive; fields are
            // not read.
            pi = data.GetType().GetProperty(fieldName);
            if (pi != null) 
                value = data.GetType().GetProperty(fieldName).GetValue(data, null);

            return value;

        }

        /// <summary>
        /// Set the value for the field on an object
        /// </summary>
        /// <param name="data">The current data object</param>
        /// <param name="fieldName">The field name where the value will be set</param>
        /// <param name="value">The value to set</param>
        /// <returns>True is the value was set</returns>
        public static bool SetValue(this object data, string fieldName, object value)
        {
            if (data == null || string.IsNullOrWhiteSpace(fieldName))
                return false;

            PropertyInfo pi = data.GetType().GetProperty(fieldName);
            if (pi == null) return false;

            // Throws when the property has no public setter or the value's type does not fit; the
            // false return covers only null input and an unknown name.
            pi.SetValue(data, value, null);
            return true;
        }



        /// <summary>
        /// Check if a specified field existis on a data object
        /// </summary>
        /// <param name="data">The data object</param>
        /// <param name="fieldName">The field to check</param>
        /// <returns>True if the field exists</returns>
        public static bool FieldExists(this object data, string fieldName)
        {
            if (data == null || string.IsNullOrWhiteSpace(fieldName))
                return false;

            // Checks properties, not fields, with the same lookup as GetValue and SetValue.
            return !(data.GetType().GetProperty(fieldName) == null);
        }

        #endregion

        /// <summary>
        /// Flag for defininf if an url will be shown a a new window, or in main window
        /// </summary>
        /// <param name="obj">Any dependency object</param>
        /// <returns>True for new window, False for main window</returns>
        public static bool ShouldNavigateInNewWindow(this DependencyObject obj)
        {
            bool navigateInNewWindow = false;
            //if we're in the app, use custom navigation rules
            if (LocalServicesHelper.SilverApplication != null && 
                !LocalServicesHelper.SilverApplication.RunInPortal)
                navigateInNewWindow = true;
            //if we're anywhere else use the current window content
            else
            {
                // In the portal, a new window is used only when the element is inside a
                // SilverWindowContent host.
                if (obj.GetProvidedStuff<NorbeTix.UI.Controls.Layers.SilverWindowContent>() != null)
                    navigateInNewWindow = true;
            }

            return navigateInNewWindow;
        }

    }
}

/*
 * Shows a type by its short name, the text after the last dot of the full name, and keeps the full
 * name as the value.
 */
using System;

namespace Welnotec.Host.Models
{
    public class TypeItem : DisplayItem
    {
        public TypeItem(string fullTypeName)
        {
            if (fullTypeName == null)
                throw new ArgumentNullException("fullTypeName");

            this.value = fullTypeName;

            try
            {
                int lastIndex = fullTypeName.LastIndexOf('.');
                // LastIndexOf returns -1 when there is no dot, so the whole name is kept;
                // "System.String" shows as "String".
                this.displayText = fullTypeName.Substring(lastIndex + 1);
            }
            catch (Exception e)
            {
                throw new Exception("error parsing fullTypeName : " + fullTypeName, e);
            }
        }

        public string FullTypeName { get { return (string)this.value; } }

        /// <summary>
        /// A settable selection flag that raises no change notification.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}

/*
 * Pairs any value with the text shown for it, so lists show DisplayText through ToString while
 * code reads Value back.
 */
using System;

namespace Welnotec.Host.Models
{
    public class DisplayItem
    {
        protected string displayText;
        protected object value;

        public DisplayItem(object value, string displayText)
        {
            if (displayText == null)
                throw new ArgumentNullException("displayText");

            this.displayText = displayText;
            this.value = value;
        }

        /// <summary>
        /// Lets subclasses such as TypeItem set displayText and value themselves, which skips the
        /// null check on the display text.
        /// </summary>
        protected DisplayItem() { }

        public string DisplayText { get { return displayText; } }
        public object Value { get { return value; } }

        public override string ToString()
        {
            return displayText;
        }
    }
}

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// The date and time picker as the action dialogs use it: the compact picker, with the height
    /// it must at least take.
    /// </summary>
    public class DateTimePicker : CompactDateTimePicker
    {
        public double MinimumHeight
        {
            get { return this.MinHeight; }
            set { this.MinHeight = value; }
        }
    }
}

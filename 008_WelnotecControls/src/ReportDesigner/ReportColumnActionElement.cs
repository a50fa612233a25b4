/*
 * A Button subclass whose virtual RunAction does nothing here, leaving subclasses to act on a
 * value.
 */
using System.Windows.Controls;

namespace Welnotec.Controls.ReportDesigner
{
    public class ReportColumnActionElement : Button
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public virtual void RunAction(object value)
        {
            
        }
    }
}

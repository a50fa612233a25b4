/*
 * Wizard step that asks whether to add a matrix row or column, stores the choice in the shared
 * context's IsRow, and hands that context on to the field picker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.MiniWizard;

namespace Welnotec.Components.Page.Matrix
{
    public partial class MatrixElementPicker : ContentStepBase
    {
        private MatrixWizardContext context;
        public MatrixElementPicker(MatrixWizardContext context)
        {
            this.context = context;
            InitializeComponent();
            // Stays invalid until either check handler runs, so the wizard cannot advance without
            // a choice.
            IsValid = false;
            NextStepButtons = new string[] {"Next"};

            addColumnCheck.Checked += (sender, args) =>
            {
                context.IsRow = false;
                IsValid = true;
            };

            addRowCheck.Checked += (sender, args) =>
            {
                context.IsRow = true;
                IsValid = true;
            };
        }

        public override void Submit(string button)
        {
            // Any other button name is ignored.
            if (button == "Next")
            {
                InvokeMoveNext(new FieldPickerStep(context));
            }
        }
    }
}

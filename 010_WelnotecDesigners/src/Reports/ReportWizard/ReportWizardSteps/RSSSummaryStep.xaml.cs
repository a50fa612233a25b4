/*
 * Defines a wizard-step user control whose only member here is a parameterless constructor with an
 * empty body, so constructing it runs no setup of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Welnotec.Designers.Reports.Controls;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.Service;
using NorbeTix.UI.Core;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class RSSSummaryStep : UserControl
    {


        public RSSSummaryStep()
        {
        }
   
    }
}

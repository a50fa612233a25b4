/*
 * Preview surface for one report, identified by a report id. Initialize looks the id up through
 * the configuration storage service. It continues with the base initialization only when a
 * registration is found, building ReportName from that registration's name; otherwise it shows an
 * error. GetPageContext adds the report id to the page context data it passes on.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Forms;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using Welnotec.Designers.Forms;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Reports.Preview
{
    public class ReportPreviewSurface : PreviewSurface
    {
        private string reportId;
        public string ReportName
        {
            get; private set;
        }


        /// <summary>
        /// These two constructors use the "page" element type and leave reportId null.
        /// </summary>
        public ReportPreviewSurface(IDictionary<string, object> parameters) : base("page", parameters) { }
        public ReportPreviewSurface(IDictionary<string, string> parameters) : base("page", parameters) { }

        public ReportPreviewSurface(string elementType, IDictionary<string, object> parameters, string reportId) : base(elementType, parameters)
        {
            this.reportId = reportId;
        }
        public ReportPreviewSurface(string elementType, IDictionary<string, string> parameters, string reportId)
            : base(elementType, parameters)
        {
            this.reportId = reportId;
        }




        public override void Initialize(NorbeTix.UI.Workers.IBackgroundWorker worker)
        {
            ConfigurationStorageServiceClient client = new ConfigurationStorageServiceClient();
            // A null result means no element is registered under this id.
            ElementRegistration reo = client.GetByID(NorbeTix.UI.SilverServices.Context, this.reportId);
            if (reo != null)
            {
                // For example, a registration named Sales gives "Report : Sales".
                this.ReportName = string.Format("Report : {0}", reo.Name);
                base.Initialize(worker);
            }
            else
            {
                // On this branch base.Initialize is never called and ReportName stays null.
                SilverErrorPopup.ShowExeption(new BusinessRuleException(string.Format("Report with ID '{0}' not Found.", this.reportId)));
            }
        }

        protected override PageContext GetPageContext()
        {
            PageContext pageContext = base.GetPageContext();
            // Skipped when the base returns null; an existing "reportId" entry is kept, and Add is
            // not called with a key that is already present.
            if (pageContext != null && !pageContext.Data.ContainsKey("reportId"))
                pageContext.Data.Add("reportId", this.reportId);

            return pageContext;
        }
    }
}

/*
 * Restricts the calculated-field loader to image fields. The constructor turns on type filtering
 * and allows only ReportImageData's full type name.
 */
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Designers.Reports.Controls
{
    public class ReportImagesDataLoader : ReportFieldsCalcMergeDataLoader
    {
        public ReportImagesDataLoader(DesignReportContext context)
            : base(context)
        {
            RestrictTypes = true;
            AllowedTypes = new string[] { typeof(ReportImageData).FullName };
        }
    }
}

/*
 * Supplies report field descriptions for a merge editor and answers whether a field name exists in
 * a design report context. Descriptions come from the reporting service, keyed by the context's
 * ReportContextID and the requested path. The single-argument constructor turns formatting on. The
 * explicit interface member only reads the public AllowFormatting property.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.Data;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer;
using System.Linq;

namespace Welnotec.Designers.Reports.Controls
{
    public class ReportFieldsMergeDataLoader : AbstractDataDescriptionsLoader, IMergeDataLoaderWithFormatOption
    {
        private DesignReportContext context;
        private bool allowFormatting;

        protected DesignReportContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// This constructor leaves context null, so HasField returns false.
        /// </summary>
        public ReportFieldsMergeDataLoader()
        { }

        public ReportFieldsMergeDataLoader(DesignReportContext context)
            : this(context, true)
        { }

        public ReportFieldsMergeDataLoader(DesignReportContext context, bool allowFormatting)
        {
            this.context = context;
            // Goes through the property setter, which only stores the flag.
            AllowFormatting = allowFormatting;
        }

        #region IMergeDataLoaderWithFormatOption Members

        bool IMergeDataLoaderWithFormatOption.AllowFormatting
        {
            get { return AllowFormatting; }
        }

        public bool AllowFormatting
        {
            get { return allowFormatting; }
            set { allowFormatting = value; }
        }

        #endregion

        public override bool IsLoadingAsync
        {
            get { return true; }
        }

        public override DataDescription[] LoadDataDescriptions(string path)
        {
            // Copies the service's results into an array for each call and does not cache them.
            return SilverServices.ReportingService.GetDataDescriptions(SilverServices.Context, context.ReportContextID, path).ToArray();
        }

        /// <summary>
        /// Virtual so that a subclass can add its own sources; the calculated-field loader adds
        /// inline fields and calls this first.
        /// </summary>
        internal virtual bool HasField(string fieldName)
        {
            if (context != null)
            {
                // Check if this report prop exist in report
                if (context.AvailableFields != null && context.AvailableFields.Any(s => s.FieldName == fieldName))
                    return true;
            }

            return false;
        }
    }
}

/*
 * Extends the report field merge loader so that inline fields from the report preview can also be
 * listed, recognized and labelled. Each lookup asks the base loader first and falls back to
 * Context.Preview.InlineFields only when the base finds nothing. When the context, preview or
 * inline list is null, the lookups return an empty array, false or null.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.Data;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Utilities;
using System.Linq;

namespace Welnotec.Designers.Reports.Controls
{
    public class ReportFieldsCalcMergeDataLoader : ReportFieldsMergeDataLoader, IMergeCalculatedDataLoader
    {
        public ReportFieldsCalcMergeDataLoader(DesignReportContext context)
            : base(context)
        { }

        #region IMergeCalculatedDataLoader Members

        public string[] LoadCalculateData()
        {
            if (Context != null && Context.Preview != null && Context.Preview.InlineFields != null)
            {
                var values = Context.Preview.InlineFields;
                // Type filtering runs only when RestrictTypes is set, and an empty list skips it.
                // Each field is checked by the full name of its native type.
                if (RestrictTypes && !values.IsEmpty())
                    values = values.Where(f => IsTypeAllowed(f.DecisionsType.ToNativeType().FullName, false)).ToArray();

                // Names keep the order of the preview's inline fields.
                return values.Select(f => f.FieldName).ToArray();
            }

            return new string[] { };
        }

        #endregion

        internal override bool HasField(string fieldName)
        {
            if (base.HasField(fieldName))
                return true;

            // Reached only when the base found no matching name in AvailableFields.
            if (Context != null)
            {
                // Check if this report prop exist in report
                if (Context.Preview != null && Context.Preview.InlineFields != null && Context.Preview.InlineFields.Any(c=>c.FieldName == fieldName))
                    return true;
            }

            return false;
        }

        public override string GetLabel(string path)
        {
            string label = base.GetLabel(path);
            // A null, empty or whitespace base label falls through to the inline fields.
            if (!string.IsNullOrWhiteSpace(label))
                return label;

            if (Context != null && Context.Preview != null && Context.Preview.InlineFields != null)
            {
                // With duplicate names, the first inline field supplies the label.
                var info = Context.Preview.InlineFields.FirstOrDefault(f => f.FieldName == path);
                if (info != null)
                    return info.DisplayName;
            }

            return null;
        }
    }
}

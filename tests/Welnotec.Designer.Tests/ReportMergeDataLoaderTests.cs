using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Designers.Reports.Controls;
using Xunit;

namespace Welnotec.Designer.Tests
{
    /// <summary>
    /// The table template editor's merge pickers: the image picker offers only the report's
    /// calculated fields of the image type, the field picker all of them.
    /// </summary>
    public class ReportMergeDataLoaderTests
    {
        private static DesignReportContext ReportWithInlineFields()
        {
            return new DesignReportContext
            {
                Preview = new DesignReportResultData
                {
                    InlineFields = new[]
                    {
                        new ReportFieldInfo { FieldName = "Logo", DecisionsType = new DecisionsNativeType(typeof(ReportImageData)) },
                        new ReportFieldInfo { FieldName = "Total", DecisionsType = new DecisionsNativeType(typeof(decimal)) },
                    }
                }
            };
        }

        [Fact]
        public void ImagePickerOffersOnlyImageFields()
        {
            DesignReportContext context = ReportWithInlineFields();

            Assert.Equal(new[] { "Logo" }, new ReportImagesDataLoader(context).LoadCalculateData());
            Assert.Equal(new[] { "Logo", "Total" }, new ReportFieldsCalcMergeDataLoader(context).LoadCalculateData());
        }
    }
}

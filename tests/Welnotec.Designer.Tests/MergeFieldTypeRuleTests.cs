using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Designers.Reports.Controls;
using Xunit;

namespace Welnotec.Designer.Tests
{
    /// <summary>
    /// The allowed-type rule of the merge pickers: a calculated field is one value, so the image
    /// picker offers a field of the image type but not a list of images.
    /// </summary>
    public class MergeFieldTypeRuleTests
    {
        [Fact]
        public void ImagePickerLeavesOutCalculatedImageLists()
        {
            var context = new DesignReportContext
            {
                Preview = new DesignReportResultData
                {
                    InlineFields = new[]
                    {
                        new ReportFieldInfo { FieldName = "Logos", DecisionsType = new DecisionsNativeType(typeof(ReportImageData[])) },
                        new ReportFieldInfo { FieldName = "Logo", DecisionsType = new DecisionsNativeType(typeof(ReportImageData)) },
                    }
                }
            };

            Assert.Equal(new[] { "Logo" }, new ReportImagesDataLoader(context).LoadCalculateData());
            Assert.True(new ReportImagesDataLoader(context).IsTypeAllowed(typeof(ReportImageData[]).FullName));
        }
    }
}

using Welnotec.Controls.ReportDesigner;
using Xunit;

namespace Welnotec.Controls.Tests
{
    /// <summary>
    /// The report grid turns a cell's link text into the action its click runs.
    /// </summary>
    public class PlatformActionTests
    {
        [Fact]
        public void FlowLinkRunsTheNamedFlow()
        {
            // showUI=false turns the flow's UI off, and text is the link's display text.
            var action = Assert.IsType<RunFlowPlatformAction>(
                PlatformActionHelper.BuildPlatformActionFromUrl("reportaction://flow?id=F1&showUI=false&text=Start"));

            Assert.Equal("F1", action.FlowId);
            Assert.False(action.ShowUI);
            Assert.Equal("Start", action.Text);
        }

        [Fact]
        public void FlowLinkShowsUiUnlessTold()
        {
            var action = (RunFlowPlatformAction)PlatformActionHelper.BuildPlatformActionFromUrl("reportaction://flow?id=F1");
            Assert.True(action.ShowUI);

            // A missing showUI defaults to true, but a value other than true, such as maybe, reads
            // as false.
            action = (RunFlowPlatformAction)PlatformActionHelper.BuildPlatformActionFromUrl("reportaction://flow?id=F1&showUI=maybe");
            Assert.False(action.ShowUI);
        }

        /// <summary>
        /// Query order does not matter, and the target keeps its own scheme and slashes. In the
        /// pipe form, the address comes before |^| and the text after it.
        /// </summary>
        [Theory]
        [InlineData("reportaction://url?target=http://example.com/a&text=Site", "http://example.com/a", "Site")]
        [InlineData("reportaction://url?text=Site&target=http://example.com/a", "http://example.com/a", "Site")]
        [InlineData("http://example.com/a|^|Example", "http://example.com/a", "Example")]
        public void UrlLinkOpensTarget(string link, string url, string text)
        {
            var action = Assert.IsType<OpenUrlPlatformAction>(PlatformActionHelper.BuildPlatformActionFromUrl(link));

            Assert.Equal(PlatformActionType.OpenUrl, action.PlatformActionType);
            Assert.Equal(url, action.Url);
            Assert.Equal(text, action.Text);
        }

        /// <summary>
        /// An unknown reportaction host and free text get a null Url; in every case Text is the
        /// whole link.
        /// </summary>
        [Theory]
        [InlineData("https://example.com/x", "https://example.com/x")]
        [InlineData("reportaction://other?x=1", null)]
        [InlineData("just some text", null)]
        public void OtherTextOpensOnlyWebAddresses(string link, string url)
        {
            var action = Assert.IsType<DefaultPlatformAction>(PlatformActionHelper.BuildPlatformActionFromUrl(link));

            Assert.Equal(url, action.Url);
            Assert.Equal(link, action.Text);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void NoTextNoAction(string link)
        {
            // Null and empty text both give the Unkown type and no action object.
            Assert.Equal(PlatformActionType.Unkown, PlatformActionHelper.GetPlatformActionType(link));
            Assert.Null(PlatformActionHelper.BuildPlatformActionFromUrl(link));
        }
    }
}

// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the CMS page editing data and the
// server's ContentService (called operations only), whose client reaches the implementation registered with
// ServiceClientFactory. The CMS content editor part loads a page's title, description and its 20 named content
// areas through it and sends the edited texts back.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.CMS.Editing;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.CMS.Templates
{
    public enum PageTemplateType
    {
        TEXT,
        RICH_TEXT
    }

    /// <summary>A named content area of a page template and the kind of text it holds.</summary>
    public partial class PageContentArea
    {
        public string Name { get; set; }
        public PageTemplateType Type { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.CMS.Editing
{
    /// <summary>The text of one content area of a page.</summary>
    public partial class PageTextContent
    {
        public DecisionsFramework.ServiceLayer.Services.CMS.Templates.PageContentArea ContentArea { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A page as it is opened for editing: title, description and the areas of its template (unused ones null).</summary>
    public partial class PageEditContext
    {
        public string PageTitle { get; set; }
        public string Description { get; set; }
        public PageTextContent ContentArea1 { get; set; }
        public PageTextContent ContentArea2 { get; set; }
        public PageTextContent ContentArea3 { get; set; }
        public PageTextContent ContentArea4 { get; set; }
        public PageTextContent ContentArea5 { get; set; }
        public PageTextContent ContentArea6 { get; set; }
        public PageTextContent ContentArea7 { get; set; }
        public PageTextContent ContentArea8 { get; set; }
        public PageTextContent ContentArea9 { get; set; }
        public PageTextContent ContentArea10 { get; set; }
        public PageTextContent ContentArea11 { get; set; }
        public PageTextContent ContentArea12 { get; set; }
        public PageTextContent ContentArea13 { get; set; }
        public PageTextContent ContentArea14 { get; set; }
        public PageTextContent ContentArea15 { get; set; }
        public PageTextContent ContentArea16 { get; set; }
        public PageTextContent ContentArea17 { get; set; }
        public PageTextContent ContentArea18 { get; set; }
        public PageTextContent ContentArea19 { get; set; }
        public PageTextContent ContentArea20 { get; set; }
    }

    /// <summary>The edited texts of a page, area by area.</summary>
    public partial class PageEditCompletedData
    {
        public string PageTitle { get; set; }
        public string Description { get; set; }
        public string ContentArea1 { get; set; }
        public string ContentArea2 { get; set; }
        public string ContentArea3 { get; set; }
        public string ContentArea4 { get; set; }
        public string ContentArea5 { get; set; }
        public string ContentArea6 { get; set; }
        public string ContentArea7 { get; set; }
        public string ContentArea8 { get; set; }
        public string ContentArea9 { get; set; }
        public string ContentArea10 { get; set; }
        public string ContentArea11 { get; set; }
        public string ContentArea12 { get; set; }
        public string ContentArea13 { get; set; }
        public string ContentArea14 { get; set; }
        public string ContentArea15 { get; set; }
        public string ContentArea16 { get; set; }
        public string ContentArea17 { get; set; }
        public string ContentArea18 { get; set; }
        public string ContentArea19 { get; set; }
        public string ContentArea20 { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.CMS.Content
{
    public interface IContentService
    {
        PageEditContext GetEditContext(AbstractUserContext userContext, string pageId);

        void PageEditCompleted(AbstractUserContext userContext, string pageId, PageEditCompletedData data);
    }

    public class ContentServiceClient : ServiceClientBase<IContentService>
    {
        public PageEditContext GetEditContext(AbstractUserContext userContext, string pageId)
        {
            return Invoke("GetEditContext", service => service.GetEditContext(userContext, pageId));
        }

        public void PageEditCompleted(AbstractUserContext userContext, string pageId, PageEditCompletedData data)
        {
            Invoke("PageEditCompleted", service => service.PageEditCompleted(userContext, pageId, data));
        }
    }
}

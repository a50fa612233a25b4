// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the page a part is shown on
// (page and folder ids) and the user it is shown to.
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.SL
{
    public partial class PageContext
    {
        public PageContext(string pageId, string folderId)
        {
            PageId = pageId;
            FolderId = folderId;
        }

        public string PageId { get; set; }
        public string FolderId { get; set; }
        public AbstractUserContext UserContext { get; set; }
    }
}

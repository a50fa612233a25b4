// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the named values a page
// holds for its parts (e.g. report filter values set by a flow, or the page name).
using System.Collections.Generic;

namespace DecisionsFramework.SL
{
    public partial class PageContext
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public Dictionary<string, object> Data
        {
            get { return data; }
        }
    }
}

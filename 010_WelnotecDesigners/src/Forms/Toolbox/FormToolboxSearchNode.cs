/*
 * Tree node labelled "Search Results". Its children come from a FormToolboxSearchModel built from
 * the given search string and element type, which holds all of the search behaviour.
 */
using System.Windows;
using System.Windows.Browser;

using NorbeTix.UI;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Logging;

using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Designers.Forms.Toolbox
{
    public sealed class FormToolboxSearchNode : SilverNodeModelBase<FormToolboxSearchModel>
    {
        #region Constructor
        public FormToolboxSearchNode(string searchString, ElementType elementType) :
            base(new FormToolboxSearchModel(searchString, elementType))
        {
            this.Label = "Search Results";
        }
        #endregion
    }
}

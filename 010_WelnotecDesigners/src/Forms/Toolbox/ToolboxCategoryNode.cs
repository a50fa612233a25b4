/*
 * A toolbox tree node for one category whose children are loaded lazily by its own
 * ToolboxNodeModel, which lists the category path.
 */
using System;
using DecisionsFramework.Serialization;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Contexts;
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Utilities;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Toolbox
{
    public sealed class ToolboxCategoryNode : SilverNodeModelBase<ToolboxNodeModel>
    {
        string category;
        public ToolboxCategoryNode(string category, string[] path, string currentFolderId, string elementType, Func<ISilverNodeModel, bool> filter = null) : base(new ToolboxNodeModel(path, currentFolderId, elementType, filter))
        {
            // The model gets this node as its ParentNode, so the children the model builds are
            // parented to this category and not to the root.
            Model.ParentNode = this;
            this.category = category;
            this.Label = this.category;
        }
    }
}

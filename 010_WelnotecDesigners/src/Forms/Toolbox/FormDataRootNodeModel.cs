/*
 * Fixed top-level node labelled "Form Input Data". Its children come from a FormDataRootTreeModel
 * that tracks the surface's input data, and it registers itself as that model's parent node.
 */
using System;
using System.Windows;
using System.Windows.Browser;

using NorbeTix.UI;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Logging;

using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Designers.Forms.Toolbox
{
    public sealed class FormDataRootNodeModel : SilverNodeModelBase<FormDataRootTreeModel>
    {
        #region Constructor
        public FormDataRootNodeModel(SilverFormSurfaceBase surface, Func<ISilverNodeModel, bool> filter)
            : base(new FormDataRootTreeModel(surface, filter))
        {
            this.Label = "Form Input Data";
            this.Model.ParentNode = this;            
        }
        #endregion
    }
}

/*
 * Tree node for one form data element or sub-element, labelled with its Name. Its children are
 * loaded by a FormDataTreeModel built from the same surface, path, description and filter, and it
 * registers itself as that model's parent so loaded children point back to it.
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
    public sealed class FormDataNodeModel : SilverNodeModelBase<FormDataTreeModel>
    {
        #region Constructor
        public FormDataNodeModel(SilverFormSurfaceBase surface, string path, DataDescription data, Func<ISilverNodeModel, bool> filter)
            : base(new FormDataTreeModel(surface, path, data, filter))
        {
            // A null data throws from the FormDataTreeModel constructor in the base call, before
            // data.Name is read.
            this.Label = data.Name;
            this.Model.ParentNode = this;
            this.Data = data;                       
        }
        #endregion


        #region Public Properties

        public DataDescription Data { get; private set; }
        #endregion
    }
}

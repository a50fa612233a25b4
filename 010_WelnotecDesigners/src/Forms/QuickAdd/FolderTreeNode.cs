using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms.QuickAdd
{
    /// <summary>
    /// A node that represents folders in the quick add components tree.
    /// </summary>
    public class FolderTreeNode : SilverNodeModelBase<FolderTreeModel>
    {
        private Folder folder;
        /// <summary>
        /// Gets the folder that this node represents.
        /// </summary>
        public Folder Folder { get => folder; private set => folder = value; }

        /// <summary>
        /// A null folder yields an empty folder id and an empty label.
        /// </summary>
        public FolderTreeNode(Folder folder = null) : base(new FolderTreeModel(folder == null ? String.Empty : folder.FolderID))
        {
            this.Folder = folder;
            this.Label = folder == null ? String.Empty : folder.EntityName;
        }
    }
}

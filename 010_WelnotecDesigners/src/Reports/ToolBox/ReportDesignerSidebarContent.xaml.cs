/*
 * Code-behind for the toolbox sidebar view, which exposes its tree control as Tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Reports.ToolBox
{
	public partial class ReportDesignerSidebarContent
	{
		public ReportDesignerSidebarContent()
		{
			InitializeComponent();
		}

        public NorbeTix.UI.Controls.Timber.SilverTree Tree { get { return tree; } }

        /// <summary>
        /// A null factory leaves the tree with a null root model; otherwise the factory is called
        /// once and its result becomes the root.
        /// </summary>
        internal void Initialize(Func<ISilverNodeModel> rootModelFunc)
        {
            ISilverNodeModel rootModel = null;

            if (rootModelFunc != null)
                rootModel = rootModelFunc();

            this.Tree.RootModelNode = rootModel;
        }
    }
}

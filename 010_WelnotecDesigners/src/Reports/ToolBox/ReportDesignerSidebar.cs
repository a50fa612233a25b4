/*
 * Sidebar item named TOOLBOX whose view is the one ReportDesignerSidebarContent made in its
 * constructor. It exposes that content's tree and hands the root-model factory on to it.
 */
using System;
using System.Windows;

using NorbeTix.UI.Tree;

using Welnotec.Designers.Common.Sidebar;

namespace Welnotec.Designers.Reports.ToolBox
{
	public class ReportDesignerSidebar : SidebarItem, IToolboxTreeProvider
	{
		public const string SidebarName = "TOOLBOX";

		private ReportDesignerSidebarContent sidebarContent;

		public ReportDesignerSidebar()
			: base(SidebarName)
		{
			sidebarContent = new ReportDesignerSidebarContent();
		}

		public override FrameworkElement GetView()
		{
			return sidebarContent;
		}

        public NorbeTix.UI.Controls.Timber.SilverTree ToolboxTree { get { return sidebarContent.Tree; } }

        public void Initialize(Func<ISilverNodeModel> rootModelFunc)
        {
            sidebarContent.Initialize(rootModelFunc);
        }

        /// <summary>
        /// Base disposal runs first; the tree is disposed only when isDisposing is true.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            if (isDisposing)
            {
                this.ToolboxTree.Dispose();
            }
        }
	}
}

/*
 * Collects child elements in a list first and copies them into the PART_ChildrenHost panel once
 * the control template is applied. TableView fills the list while building a cell and uses
 * ItemsCount to drop cells that end up empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls.Matrix
{
	[TemplatePart(Name = ChildrenHostElement, Type = typeof(Panel))]
	public class TableCellView : Control
	{
		private const string ChildrenHostElement = "PART_ChildrenHost";
		private Panel hostElement;

		private List<FrameworkElement> children;

		public TableCellView()
		{
			this.children = new List<FrameworkElement>();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			hostElement = GetTemplateChild(ChildrenHostElement) as Panel;
			// Elements passed to AddChildren after this point stay in the list but are only shown
			// if the template is applied again.
			this.Render();
		}

		#region Methods

		public void AddChildren(FrameworkElement element)
		{
			if (this.children != null)
				children.Add(element);
		}
        
        public int ItemsCount
        {
            // Counts the list, not the host panel, so it is correct before the template exists.
            get { return children.Count; }
        }
		#endregion

		#region Internal stuff
		private void Render()
		{
			if (this.hostElement == null)
				return;

			foreach (var child in this.children)
			{
				this.hostElement.Children.Add(child);
			}
		}
		#endregion

	}
}

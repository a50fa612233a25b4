/*
 * Records a container's child object together with its runtime type; the canvas subclass adds left
 * and top positions that are set only through its constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers;

namespace Welnotec.Designers.Forms.Containers
{
	public abstract class SilverContainerChildInfo
	{
		public SilverContainerChildInfo(object child)
		{
			this.Child = child;
			// A null child leaves ChildType null instead of throwing.
			this.ChildType = child == null ? null : child.GetType();
		}

		public Type ChildType { get; set; }
		
		public object Child { get; set; }
	}

	public sealed class SilverCanvasChildInfo : SilverContainerChildInfo
	{
		public double Left { get; private set; }
		public double Top { get; private set; }

		public SilverCanvasChildInfo(object child, double left, double top)
			: base(child)
		{
			this.Left = left;
			this.Top = top;
		}
	}
}

/*
 * Carries a resize drag's start and current mouse positions through the base class, plus four
 * offsets supplied by the caller for left, top, width and height. Each value is set once in the
 * constructor.
 */
using System.Windows;

using NorbeTix.UI;

using Welnotec.Core;

namespace Welnotec.Designers.Common
{
	public sealed class ResizeEventArgs : ResizeHandleEventArgs
	{
		public double LeftOffset { get; private set; }
		public double TopOffset { get; private set; }
		public double WidthOffset { get; private set; }
		public double HeightOffset { get; private set; }
		
		/// <summary>
		/// The offsets are stored as given and are separate from the base's OffsetX and OffsetY.
		/// </summary>
		public ResizeEventArgs( GlobalPoint initial, GlobalPoint current, double leftOffset, double topOffset, double widthOffset, double heightOffset )
		 	: base( initial, current )
		{
			this.LeftOffset = leftOffset;
			this.TopOffset = topOffset;
			this.WidthOffset = widthOffset;
			this.HeightOffset = heightOffset;
		}
	}
}

using System;

using NorbeTix.UI;

using Welnotec.Core;

namespace Welnotec.Designers.Common
{
	public class ResizeHandleEventArgs : EventArgs
	{
        /// <summary>
        ///   Gets the initial position of the mouse when we started the drag gesture
        /// </summary>
		public GlobalPoint InitialPosition { get; private set; }
		
        /// <summary>
        ///   Gets the current position of the mouse
        /// </summary>
		public GlobalPoint CurrentPosition { get; private set; }
		
		public ResizeHandleEventArgs( GlobalPoint initial, GlobalPoint current )
		{
			this.InitialPosition = initial;
			this.CurrentPosition = current;
		}
		
		public double OffsetX
		{
			get
			{
				// Both points are mapped into the root visual's coordinates before subtracting, so
				// the offset is in one frame, e.g. initial X 40 and current X 65 give 25.
				return this.CurrentPosition.GetPoint( SilverApplication.Current.RootVisual ).X - this.InitialPosition.GetPoint( SilverApplication.Current.RootVisual ).X;
				
			}
		}
		
		public double OffsetY
		{
			get
			{
				// Negative when the mouse moved up since the drag began.
				return this.CurrentPosition.GetPoint( SilverApplication.Current.RootVisual ).Y - this.InitialPosition.GetPoint( SilverApplication.Current.RootVisual ).Y;
			}
		}
	}
}

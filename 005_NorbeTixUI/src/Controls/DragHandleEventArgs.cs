using System;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Locations of a drag: where the mouse went down, where it was last seen (also in root
	/// visual coordinates) and where it is now.
	/// </summary>
	public class DragHandleEventArgs : EventArgs
	{
		public DragHandleEventArgs(GlobalPoint initialLocation, GlobalPoint lastLocation, GlobalPoint rootedLastLocation, GlobalPoint currentLocation)
		{
			this.InitialLocation = initialLocation;
			this.LastLocation = lastLocation;
			this.RootedLastLocation = rootedLastLocation;
			this.CurrentLocation = currentLocation;
		}

		public GlobalPoint InitialLocation { get; private set; }
		public GlobalPoint LastLocation { get; private set; }
		public GlobalPoint RootedLastLocation { get; private set; }
		public GlobalPoint CurrentLocation { get; private set; }

		/// <summary>
		/// The current location in root visual coordinates.
		/// </summary>
		public GlobalPoint RootedCurrentLocation
		{
			get { return this.CurrentLocation == null ? null : this.CurrentLocation.GetRootVisualPoint(); }
		}

		/// <summary>
		/// Horizontal move since the last move, measured on the root visual (the resizer adds it each move).
		/// </summary>
		public double RootedOffsetX
		{
			get { return this.CurrentLocation.GetPoint(null).X - this.LastLocation.GetPoint(null).X; }
		}

		/// <summary>
		/// Vertical move since the last move, measured on the root visual.
		/// </summary>
		public double RootedOffsetY
		{
			get { return this.CurrentLocation.GetPoint(null).Y - this.LastLocation.GetPoint(null).Y; }
		}
	}

	/// <summary>
	/// A drag event that a handler can cancel.
	/// </summary>
	public class DragHandleCancelableEventArgs : DragHandleEventArgs
	{
		public DragHandleCancelableEventArgs(GlobalPoint initialLocation, GlobalPoint lastLocation, GlobalPoint rootedLastLocation, GlobalPoint currentLocation)
			: base(initialLocation, lastLocation, rootedLastLocation, currentLocation)
		{
		}

		public bool Cancel { get; set; }
	}
}

using System;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// A layer event.
	/// </summary>
	public class SilverLayerEventArgs : EventArgs
	{
		public SilverLayerEventArgs(SilverLayer layer)
		{
			this.Layer = layer;
		}

		public SilverLayer Layer { get; private set; }
	}

	/// <summary>
	/// A layer event that a handler can cancel; OriginalSource is what asked for it.
	/// </summary>
	public class SilverLayerCancelableEventArgs : SilverLayerEventArgs
	{
		public SilverLayerCancelableEventArgs(SilverLayer layer, object originalSource)
			: base(layer)
		{
			this.OriginalSource = originalSource;
		}

		public object OriginalSource { get; private set; }

		public bool Cancel { get; set; }
	}

	/// <summary>
	/// An exception raised while a layer was shown or closed.
	/// </summary>
	public class SilverLayerExceptionEventArgs : SilverLayerEventArgs
	{
		public SilverLayerExceptionEventArgs(SilverLayer layer, Exception exception)
			: base(layer)
		{
			this.Exception = exception;
		}

		public Exception Exception { get; private set; }
	}
}

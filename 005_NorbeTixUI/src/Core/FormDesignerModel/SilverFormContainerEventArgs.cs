using System;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// The component a form container event is about (null when none).
	/// </summary>
	public class SilverFormContainerEventArgs : EventArgs
	{
		public SilverFormContainerEventArgs(ISilverFormComponent target)
		{
			this.Target = target;
		}

		public ISilverFormComponent Target { get; private set; }
	}
}

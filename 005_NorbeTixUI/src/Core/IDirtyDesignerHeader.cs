/*
 * A designer header that reports edits through SomethingChanged.
 */
using System;

namespace NorbeTix.UI.Core
{
	public interface IDirtyDesignerHeader : IDesignerHeader
	{
		event Action<IDesignerHeader> SomethingChanged;
	}
}

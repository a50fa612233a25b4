/*
 * A node that exposes the context provider behind it.
 */
using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
	public interface IContextProviderNode
	{
		IContextProvider ContextProvider { get; }
	}
}

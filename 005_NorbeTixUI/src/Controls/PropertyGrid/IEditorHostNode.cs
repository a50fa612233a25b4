/*
 * A property grid node that hosts an editor: it exposes its context provider and node information,
 * receives an EditorHost, and is told when it is removed.
 */
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	public interface IEditorHostNode
	{
		IContextProvider ContextProvider { get; }

		PropertyNodeInformation NodeInformation { get; }

		void SetEditor(EditorHost host);
	
		void NodeRemoved();
	}
}

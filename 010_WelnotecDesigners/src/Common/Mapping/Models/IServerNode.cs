/*
 * A tree node for a server, identified by a name and an index, that reacts to context provider
 * change events.
 */
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Common.Mapping.Models
{
    public interface IServerNode : ISilverNodeModel
    {
        string ServerName { get; }
        int ServerIndex { get; }

        void ProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args);
    }
}

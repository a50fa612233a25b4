/*
 * An ordered, index-addressable list of ports with no added behaviour.
 */
using System.Collections.ObjectModel;

namespace Welnotec.Designers.Flows
{
	public sealed class FlowComponentPortCollection : Collection<FlowComponentPort>
	{
	}
}

using DecisionsFramework.Design.Flow.Mapping;

namespace Welnotec.Designers.Flows.QuickAdd
{
    /// <summary>
    /// A node that can provide DataDescription to build binds.
    /// </summary>
    public interface IQuickAddDataNode
    {
        /// <summary>
        /// Description of the data this node offers, used to build binds.
        /// </summary>
        DataDescription DataDescription { get; }
    }
}

using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors
{
    /// <summary>
    /// this has to be a class so that each instance is unique to the grouping 
    /// editor that created it
    /// </summary>
    internal sealed class NewItemContextBuilder : AsyncContextBuilder
    {
        string[] path;
        string itemType;
        /// <summary>
        /// The path and item type are kept so the context for the new item is created later, on
        /// demand.
        /// </summary>
        public NewItemContextBuilder(IContextProvider context, string[] path, string itemType)
            : base(context)
        {
            this.path = path;
            this.itemType = itemType;
        }
        protected override void CreateContext(bool inBackground)
        {
            // Adds a value of the item type at the path in the parent context and receives the
            // context for that new item.
            IContextProvider newContext = ParentContext.AddValueAndCreateContext(path, itemType);
            this.OnContextCreated(newContext);
        }
    }
}

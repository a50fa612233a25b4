/*
 * Gives the forms designer a quick-add root item for the element type chosen at construction.
 */
namespace Welnotec.Designers.Forms.QuickAdd
{
    using NorbeTix.UI.Forms;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

    public class FormQuickAddHandler : IFormQuickAddHandler
    {
        private ElementType elementType;

        public FormQuickAddHandler(ElementType elementType)
        {
            this.elementType = elementType;
        }

        /// <summary>
        /// Each read builds a new root item and its list.
        /// </summary>
        public IFormQuickAddItem RootQuickAddItem => new FormQuickAddRootItem(elementType);
    }
}

/*
 * Creates a cells-merge element through the base registration handler, with "Cell" as its second
 * argument, and then opens the text-merge designer on the new element.
 */
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.Handlers
{
    public class CreateCellsMergeActionHandler : BaseCreateElementRegistrationActionHandler<CreateCellsMergeAction>
    {
        public CreateCellsMergeActionHandler()
            : base(ElementType.CellsMerge, "Cell")
        {
            
        }

        /// <summary>
        /// Gets the new element's id and its folder; the designer call takes the folder first.
        /// </summary>
        protected override void OnCreated(string elementId, string folderId)
        {
            ShowDesignersHelper.ShowTextMergeDesigner(folderId, elementId);
        }
    }
}

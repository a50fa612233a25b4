/*
 * Creates a text merge element through the base handler, passing ElementType.TextMerge and "Text",
 * and then opens the text merge designer on it.
 */
namespace Welnotec.Host.Actions.Handlers;

using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

public class CreateTextMergeActionHandler : BaseCreateElementRegistrationActionHandler<CreateTextMergeAction>
{
    public CreateTextMergeActionHandler()
        : base(ElementType.TextMerge, "Text")
    {
    }

    protected override void OnCreated(string elementId, string folderId)
    {
        ShowDesignersHelper.ShowTextMergeDesigner(folderId, elementId);
    }
}

/*
 * Creates a truth table element through the base handler, passing ElementType.TruthTable and an
 * empty string. It then opens the rule designer on the new element, with initial data that sets
 * wasCreated to yes.
 */
namespace Welnotec.Host.Actions.Handlers;

using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using NorbeTix.UI;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.Rule;
using NorbeTix.UI.Dialogs;

public sealed class CreateTruthTableActionHandler : BaseCreateElementRegistrationActionHandler<CreateTruthTableAction>
{

    public CreateTruthTableActionHandler()
        : base(ElementType.TruthTable, "")
    {
    }

    protected override void OnCreated(string elementId, string folderId)
    {
        var initialData = new Dictionary<string, string>
        {
            { "wasCreated", "yes" }
        };


        ShowDesignersHelper.ShowRuleDesigner(elementId, initialData);
    }
}

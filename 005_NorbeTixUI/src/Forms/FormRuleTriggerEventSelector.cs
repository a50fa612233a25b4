using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;

namespace NorbeTix.UI.Forms
{
	/// <summary>
	/// Edits a form rule's Triggers: the names of the form's components whose events run the rule
	/// again. Any component can trigger (a button as well as a data producer), so all are listed.
	/// </summary>
	public class FormRuleTriggerEventSelector : FormRuleControlsChecklistEditor
	{
		public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
		{
			base.Initialize(provider, context);
			this.showOnlyDataProviders = false;
		}
	}
}

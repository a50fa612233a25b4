using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Editors.Pickers;

namespace Welnotec.Designers.Flows.Executioner
{
	/// <summary>
	/// Property editor attribute that restricts the picker to SilverPartForm definitions.
	/// </summary>
	public sealed class FlowRunSilverPartFlowPickerAttribute : ElementRegistrationPickerEditorAttribute
	{
		public FlowRunSilverPartFlowPickerAttribute()
			: base(ElementType.SilverPartForm)
		{
		}
	}
}

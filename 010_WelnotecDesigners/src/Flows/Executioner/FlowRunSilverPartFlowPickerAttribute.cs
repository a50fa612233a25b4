/*
 * A property editor attribute that reuses the element registration picker editor with the element
 * type fixed to SilverPartForm.
 */
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Editors.Pickers;
using Welnotec.Editors.Attributes;

namespace Welnotec.Designers.Flows.Executioner
{
	public sealed class FlowRunSilverPartFlowPickerAttribute : ElementRegistrationPickerEditor
	{
		public FlowRunSilverPartFlowPickerAttribute()
			: base(ElementType.SilverPartForm)
		{
		}
	}
}

/*
 * An attribute that assigns a picker editor to a property or field and supplies its settings:
 * allowed element types, a registration filter and a behavior type name. GetEditorData hands these
 * to the editor as a dictionary keyed by name.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;

namespace Welnotec.Editors.Attributes
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class ElementRegistrationPickerEditor : PropertyEditorDataProviderAttribute
	{
		public ElementType[] ElementTypes { get; set; }
		public BaseElementRegistrationFilter Filter { get; set; }
		/// <summary>Behavior type name the picked element must have; handed to the picker as ElementRegistrationBehavior.</summary>
		public string BehaviorTypeName { get; set; }

		
		public ElementRegistrationPickerEditor()
			: base("Welnotec.Editors.ElementRegistrationPicker,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
		{

		}

		/// <summary>
		/// Builds an ElementTypeFilter from the types, turning null into an empty array.
		/// ElementTypes keeps the argument as passed, so it can still be null.
		/// </summary>
		public ElementRegistrationPickerEditor(params ElementType[] elementTypes)
			: this(new ElementTypeFilter { Attributes = elementTypes ?? new ElementType[0] }, elementTypes)
		{
		}

		public ElementRegistrationPickerEditor(BaseElementRegistrationFilter filter, params ElementType[] elementTypes) : this()
		{
			Filter = filter;
			ElementTypes = elementTypes;
		}

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			Dictionary<string, object> ret = new Dictionary<string, object>();
			ret["ElementTypes"] = ElementTypes;
			ret["ElementRegistrationBehavior"] = BehaviorTypeName;
			// When types are present, the filter becomes an intersection. For example, types Flow
			// and Rule with filter F give an IntersectFilter of ElementTypeFilter{Flow, Rule} and
			// F.
			if (ArrayUtilities.IsEmpty(ElementTypes))
			{
				ret["Filter"] = Filter;
			}
			else
			{
				// filter that queries for both filter types
				ret["Filter"] = new IntersectFilter{FilterList = new BaseElementRegistrationFilter[]{new ElementTypeFilter { Attributes = ElementTypes}, Filter}};
			}
			return ret;
		}
	}
}

/*
 * An attribute that configures a picker whose filter admits only registered elements that both
 * give a non-array bool, or bool-compatible, output and are flows, rules or data elements.
 */
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace NorbeTix.UI.Forms
{
	public class FormRulePickerEditorAttribute : Welnotec.Editors.Attributes.ElementRegistrationPickerEditor
	{
		public FormRulePickerEditorAttribute()
		{
			// The outer intersect filter requires both the output-type check and the element-type
			// union to match.
			Filter = new IntersectFilter()
			{
				FilterList = new BaseElementRegistrationFilter[]
				{
					new OutputDataTypeFilter()
					{
						// The bool query is applied across all outcomes, not just one.
						MatchType = OutcomesMatch.AllOutcomes,
						Queries = new [] {
							new ElementDataQueryDefinition()
							{
							    DataType = new DecisionsNativeType( typeof(bool) ),
							    AllowCompatibleType = true,
							    IsArray = false
							}
						}
					},
					new UnionFilter()
					{
						FilterList = new BaseElementRegistrationFilter[]
						{
							new ElementTypeFilter()
							{
								// The union matches flows and rules here, or data elements through
								// the second ElementTypeFilter.
								Attributes = new[] { ElementType.Flow, ElementType.Rule }
							},
							new ElementTypeFilter()
							{
								Attributes = new[] { ElementType.Data }
							}
						}
					}
				}
			};

		}
	}
}

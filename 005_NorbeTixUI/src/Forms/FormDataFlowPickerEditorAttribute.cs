/*
 * A picker editor for choosing the flow behind a form data flow rule. A registration must pass
 * both parts of the intersect filter: an outcome-count filter set to one outcome with data tested
 * for, and a union that accepts flow-or-block and validation elements or role elements. The
 * single-outcome rule matches UpdateFlowData, which reads outputs only from one outcome.
 */
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Utilities;
using Welnotec.Editors.Attributes;
using Welnotec;

namespace NorbeTix.UI.Forms
{
    public class FormDataFlowPickerEditorAttribute : ElementRegistrationPickerEditor
    {
        public FormDataFlowPickerEditorAttribute():base()
        {
            Filter = new IntersectFilter
            {
                FilterList = new BaseElementRegistrationFilter[]
                {
                    new OutcomesCountFilter() { Count = 1, TestForAtLeastOneData = true },
                    new UnionFilter 
                    { 
                        FilterList = new BaseElementRegistrationFilter[]
                        { 
                            new ElementTypeFilter
                            {
                                Attributes = new[] { ElementType.FlowOrBlock, ElementType.Validation }
                            },
                            new ElementTypeFilter
                            {
                                Attributes = new [] { ElementType.Role }
                            }
                        }
                    }
                }
            };
        }


    }
}

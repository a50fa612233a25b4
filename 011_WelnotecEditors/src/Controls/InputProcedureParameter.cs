/*
 * Wraps one stored procedure parameter definition so a property grid can edit its default value as
 * a string and check it. The value is read and written straight through to the wrapped definition,
 * so edits show up in the object GetParameter returns. The parameter's type is resolved from its
 * full type name at construction, and validation tries to convert the current text to that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using System.Runtime.Serialization;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;

using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework;
using DecisionsFramework.Utilities;

namespace Welnotec.Editors.Controls
{
    [ValidationRules]
    public class InputProcedureParameter : IValidationSource
    {
        private ProcedureParameterDefinition par;
        private Type type;

        public InputProcedureParameter(ProcedureParameterDefinition parameter)
        {
            this.par = parameter;
            // Resolved only once here, so a later change to the definition's TypeName is not
            // picked up. A null result makes every non-empty value fail validation, because
            // Convert.ChangeType throws for a null type.
            type = TypeUtilities.FindTypeByFullName(parameter.TypeName);
            DefaultValue = (parameter.DefaultValue != null ? parameter.DefaultValue : null);
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(new[] { "Set Value" }, "Value", 0)]
        public string DefaultValue
        {
            get
            {
                return par.DefaultValue;
            }
            set
            {
                par.DefaultValue = value;                
            }
        }

        public ProcedureParameterDefinition GetParameter()
        {
            return par;
        }

        public override string ToString()
        {
            return string.Format("Name : {0}, Type : {1}, Value : {2}", par.Name, par.TypeName, (par.DefaultValue ?? "null"));
        }

        public ValidationIssue[] GetValidationIssues()
        {
           List<ValidationIssue> vl = new List<ValidationIssue>();

            // Null or empty text is never flagged. Otherwise a value such as "abc" checked against
            // System.Int32 throws in ChangeType and becomes a Pause-level issue on the
            // DefaultValue property.
            if (!string.IsNullOrEmpty(DefaultValue))
            {
                try
                {
                    object obj = Convert.ChangeType(DefaultValue, type);
                }
                catch (Exception ex)
                {
                    vl.Add(new ValidationIssue(this, string.Format("Can't convert Value = {0} to Type {1}", DefaultValue, par.TypeName), null, BreakLevel.Pause, "DefaultValue"));
                }
            }

            return vl.ToArray();
        }

        static object DefaultOf(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}

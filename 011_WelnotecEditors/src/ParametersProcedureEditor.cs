/*
 * Edits an array of ProcedureParameterDefinition through a ParametersProcedureControl. ReadValue
 * hands the stored array to the control's SetList. When the control raises OnSetValue, the handler
 * rebuilds the array from the control's list items and writes it back.
 */
using System;
using System.Collections.Generic;
using Welnotec.Editors.Controls;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors
{
    public class ParametersProcedureEditor : LabeledEditorBase
    {

        ParametersProcedureControl _ParametersPicker;
        public ParametersProcedureEditor() : base()
        {

            _ParametersPicker = new ParametersProcedureControl();
            _ParametersPicker.OnSetValue += _ParametersPicker_OnEdit;
            this.Content = _ParametersPicker;
        }

        
        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            // DisabledSetValue is read from this node's editor configuration and set on the
            // control before base initialization runs.
            if(_ParametersPicker!=null)
                _ParametersPicker.DisabledSetValue = provider.GetEditorConfigurationValue<bool>(context.NodePath, "DisabledSetValue");

            base.Initialize(provider, context);
        }

        void _ParametersPicker_OnEdit(object sender, EventArgs e)
        {
            
            List<ProcedureParameterDefinition> parameters = new List<ProcedureParameterDefinition>();
            // The foreach casts each item to InputProcedureParameter and throws on any other item
            // type. The array is built in list order, so reordering in the control reorders the
            // stored parameters.
            foreach (InputProcedureParameter input in _ParametersPicker.lstParameters.Items)
                parameters.Add(input.GetParameter());

            // The whole array is replaced on every edit rather than updated in place.
            SetValue(parameters.ToArray());
        }

        public override void ReadValue()
        {
            ProcedureParameterDefinition[] parameters = (ProcedureParameterDefinition[])GetValue();
            _ParametersPicker.SetList(parameters);
        }

        public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement
        {
	        get {
    	        return NorbeTix.UI.Core.PropertyEditorLabelPlacement.LeftTop;
	        }
        }
    }
}

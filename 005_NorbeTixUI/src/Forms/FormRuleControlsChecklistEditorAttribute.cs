/*
 * A property editor attribute that names its editor by an assembly-qualified type string and
 * passes it one setting, the ShowOnlyDataProviders flag.
 */
using System;

using System.Collections.Generic;
using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Forms
{
    public sealed class FormRuleControlsChecklistEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private bool showOnlyDataProviders;

        public FormRuleControlsChecklistEditorAttribute()
            : base("NorbeTix.UI.Forms.FormRuleControlsChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
        {
            // Defaults to true unless the attribute usage sets the property.
            ShowOnlyDataProviders = true;
        }

        public bool ShowOnlyDataProviders
        {
            get { return showOnlyDataProviders; }
            set { showOnlyDataProviders = value; }
        }

        /// <summary>
        /// Ignores target and member and builds a new dictionary on each call, holding only the
        /// "showOnlyDataProviders" key.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> dataDictionary = new Dictionary<string, object>();
            dataDictionary["showOnlyDataProviders"] = ShowOnlyDataProviders;
            return dataDictionary;
        }
    }
}

/*
 * Picks a flow, form, truth table, report or rule and stores it on the property as a typed
 * reference object carrying name and id, rather than the bare id string its base class stores.
 * Initialize builds its own selector limited to one element type parsed from configuration. It
 * then skips the base class's Initialize and reaches EditorBase's through CallBaseInitialize.
 * ReadValue copies the stored reference's id into the selector.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using DecisionsFramework;
using DecisionsFramework.Utilities;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Properties;
using NorbeTix;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Data.DataTypes;

namespace Welnotec.Editors
{
    public class ElementRegistrationForReferencePicker : ElementRegistrationPicker{

        public override void ReadValue()
        {
            // The selector has no id until a value is read, and its own Initialize runs only on
            // that first read.
            bool isFirstLoad = selector.ElementId == null;

            AbstractElementReference reg = this.GetValue<AbstractElementReference>();
            // A null reference leaves the selector's id untouched.
            if (reg != null) selector.ElementId = reg.Id;

            if (isFirstLoad) 
                this.selector.Initialize();
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            var elementTypes = provider.GetEditorConfigurationValue<ElementType[]>(context.NodePath, "ElementTypes");
            var query = provider.GetEditorConfigurationValue<BaseElementRegistrationFilter>(context.NodePath, "Filter");
            var getfrom = provider.GetEditorConfigurationValue<GetElementRegistrationFrom>(context.NodePath, "FolderFrom");
            var elemString= provider.GetEditorConfigurationValue<String>(context.NodePath, "StringElementTypes");

            ElementType elem;
            // Parsing ignores case, so "flow" and "FLOW" both give ElementType.FLOW; if parsing
            // fails, elem keeps the enum's default value and is still added.
            Enum.TryParse(elemString, true, out elem);
            List<ElementType> elements = new List<ElementType>();
            // The list holds exactly one type, which both limits the selector and picks the
            // reference class built below.
            elements.Add(elem);

            selector = new Welnotec.Editors.Controls.ElementRegistrationSelector()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ElementRegistrationTypes = elements.ToArray(),
                FolderFrom = getfrom,
                Query = query,
                MakeSameWidth = true,
                DialogWidth = 250
            };
            // Each selection writes a new reference object built from the selector's current name
            // and id, not from the event args.
            selector.SelectedElementChanged += (object sender, Controls.ElementSelectedArgs e) =>
            {
                var sourceSelector = (sender as Welnotec.Editors.Controls.ElementRegistrationSelector);
                // The loop returns on the first listed type that matches a case, so with one type
                // that type decides the whole write; a type outside these five writes nothing.
                foreach (var element in elements)
                {   
                    switch (element)
                    {
                        case ElementType.FLOW:
                            // If the sender is not the selector, the case writes nothing but still
                            // returns.
                            if (sourceSelector != null)
                            {
                                FlowReference flowRef = new FlowReference()
                                {
                                    Name = sourceSelector.ElementName,
                                    Id = sourceSelector.ElementId
                                };
                                SetValue(flowRef);
                            }
                            return;
                        case ElementType.FORM:
                            if (sourceSelector != null)
                            {
                                FormReference formRef = new FormReference()
                                {
                                    Name = sourceSelector.ElementName,
                                    Id = sourceSelector.ElementId
                                };
                                SetValue(formRef);
                            }
                            return;
                        case ElementType.TRUTHTABLE:
                            if (sourceSelector != null)
                            {
                                TruthTableReference truthRef = new TruthTableReference()
                                {
                                    Name = sourceSelector.ElementName,
                                    Id = sourceSelector.ElementId
                                };
                                SetValue(truthRef);
                            }
                            return;
                        case ElementType.REPORT:
                            if (sourceSelector != null)
                            {
                                ReportReference repRef = new ReportReference()
                                {
                                    Name = sourceSelector.ElementName,
                                    Id = sourceSelector.ElementId
                                };
                                SetValue(repRef);
                            }
                            return;
                        case ElementType.RULES:
                            if (sourceSelector != null)
                            {
                                RuleReference ruleRef = new RuleReference()
                                {
                                    Name = sourceSelector.ElementName,
                                    Id = sourceSelector.ElementId
                                };
                                SetValue(ruleRef);
                            }
                            return;
                    }
                }
            };
            // Gives the selector the folder of the item being designed, when the designer context
            // supplies one.
            NorbeTix.UI.Contexts.ISilverContext ctx = this.GetProvidedStuff<NorbeTix.UI.Contexts.ISilverContext>();
            if (ctx != null && ctx.DesignerInformation != null)
                selector.CurrentFolderId = ctx.DesignerInformation.FolderId;
            // Content is set before the base initialization runs.
            this.Content = selector;
            // Calling base.Initialize here would run ElementRegistrationPicker.Initialize, which
            // builds a second selector with its own handler and replaces Content; this call
            // reaches EditorBase's Initialize instead.
            this.CallBaseInitialize(provider, context);
        }
    }
}

/*
 * Declares the contracts that connect the form and page designers to their hosts. A designer
 * handler supplies the toolbox tree, a quick-add menu and a function applied to form components;
 * the form and page variants each add an Initialize step that takes the designer information.
 * Quick-add entries form a tree through SubItems. An entry with HasAsyncItems loads its children
 * through LoadAsyncItems and reports back through the ItemsLoaded or ErrorLoadingItems event. Leaf
 * entries either act directly on a FormQuickAddContext or return a mini-wizard step. Form rules
 * expose an id, their inputs and trigger names, and the designer context lets callers select a
 * component and rebuild its editor.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DecisionsFramework.Serialization;

using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using System.Runtime.CompilerServices;

namespace NorbeTix.UI.Forms
{
    public interface IDesignerHandler
    {
        IFormQuickAddHandler QuickAddHandler { get; }
        Tree.ISilverNodeModel ToolboxModel { get; }
        Func<Core.FormDesignerModel.ISilverFormComponent, Core.FormDesignerModel.ISilverFormComponent> ComponentPreProcessor { get; }

        void RefreshToolboxModel();
    }
    public interface IFormQuickAddHandler
    {
        IFormQuickAddItem RootQuickAddItem { get; }
    }
    public interface IFormQuickAddItem
    {
        string Label { get; }
        bool HasAsyncItems { get; }
        IFormQuickAddItem[] SubItems { get; }
        void LoadAsyncItems();
        event Action<IFormQuickAddItem> ItemsLoaded;
        event Action<IFormQuickAddItem, Exception> ErrorLoadingItems;
    }

    public interface IFormQuickAddActionItem : IFormQuickAddItem
    {
        void Execute(FormQuickAddContext context);
    }
    public interface IFormQuickAddWizardItem : IFormQuickAddItem
    {
        NorbeTix.UI.Controls.MiniWizard.IMiniWizardStep GetStep(FormQuickAddContext context);
    }

    public interface IPageDesignerHandler : IDesignerHandler
    {
        void Initialize(Contexts.DesignerInformation info);
    }
    public interface IFormDesignerHandler : IDesignerHandler
    {
        /// <summary>
        /// Besides the surface and designer information, it receives whether the designer runs from
        /// a flow, together with that flow's session id and step id.
        /// </summary>
        void Initialize(UIElement surface, Contexts.DesignerInformation info, bool isRanFromFlow, string flowSessionId, string flowStepId);
    }

    /// <summary>
    /// The Description attributes carry the display text for each value.
    /// </summary>
    public enum FormVisibilityRuleType
    {
        [Description("Enable / Disable")]
        EnableDisable,
        [Description("Hide / Show")]
        HideShow,
    }
    public interface IFormRule
    {
        string RuleId { get; }
        FormCustomRuleInput[] RuleInputs { get; }
        string[] Triggers { get; }
    }

    public interface IFormDesignerContext : Contexts.ISilverContext, Adorners.IAdornerLayerProvider
    {
        IFormQuickAddHandler QuickAddHandler { get; }
        void SelectComponent(Core.FormDesignerModel.ISilverFormComponent component);
        /// <summary>
        /// The component selected on the designer's surface (null when none).
        /// </summary>
        Core.FormDesignerModel.ISilverFormComponent SelectedComponent { get; }
        /// <summary>
        /// Rebuilds the property editor of the selected component.
        /// </summary>
        void RefreshContextEditor();
    }
}

/*
 * Rule item whose header reads START RULE. Its editor is a property editor over the rule's
 * context, with some paths hidden. Its commands are copied from the designer's root model. The
 * designer is held only through a weak reference. Every member that needs it first resolves it
 * through GetDesigner and falls back to null or an empty result once it is gone.
 */
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Designers.Rules.Models;
using System.Windows.Controls;
using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Media;

namespace Welnotec.Designers.Rules {
    #region class EmptyRuleSelectionItem /////////////////////////////////////////////

    public class EmptyRuleSelectionItem : IEditableRuleStep, INotifyPropertyChanged, IEditableRuleItem
    {
        #region class data

        /// <summary>
        /// Weak, so this item does not keep the designer alive on its own.
        /// </summary>
        private WeakReference designer = null;

        #endregion

        #region ctor

        public EmptyRuleSelectionItem(RuleDesigner designer)
        {
            if(designer == null)
                throw new ArgumentNullException("designer");

            this.designer = new WeakReference(designer);
        }

        #endregion

        #region methods

        private RuleDesigner GetDesigner()
        {
            // Returns null once the designer has been collected, which every caller checks before
            // use.
            if(this.designer == null || this.designer.IsAlive == false)
                return null;
            return this.designer.Target as RuleDesigner;
        }
        #endregion

        #region overrides of IEditableRuleStep

        public System.Windows.UIElement StickToTarget
        {
            get { return null; }
        }
        public UIElement CreateEditor()
        {
            var designer = this.GetDesigner();
            // Without a live designer there is no session id, so no editor is created.
            if(designer == null)
                return null;
            var editor = new ContextEditor
                {
                    ShowOkCancelButtons = false,
                    DisplayObjectEditors = false,
                    EditorType = PropertyEditorType.ScrollViewer,
                    Margin = new Thickness(12.5),
                };
            // The builder works on the designer's rule session and passes each context provider
            // through FilterContextProvider before it is shown.
            editor.SetContextBuilder(new RuleContextBuilder(
                designer.RuleSessionId,
                FilterContextProvider));
            return editor;
        }

        /// <summary>
        /// The method group passed here resolves to the bool overload below, which acts as the path
        /// predicate for the wrapper.
        /// </summary>
        private static IContextProvider FilterContextProvider(IContextProvider provider)
        {
            return new FilteredContextProvider(
                FilterContextProvider,
                provider,
                true);
        }
        /// <summary>
        /// Returning false hides a path. Because &amp;&amp; binds tighter than ||, Settings is
        /// hidden at any depth, while Output is hidden only for those two children. For example,
        /// ["Settings","X"] and ["Output","CustomEditorType"] are hidden, but ["Output","Name"],
        /// ["Output"] and a null or empty path stay visible.
        /// </summary>
        private static bool FilterContextProvider(IContextProvider provider, string[] path)
        {
            if(path == null || path.Length == 0)
                return true;
            if(path[0] == "Settings" ||
                path[0] == "Output" && path.Length > 1 && (
                path[1] == "UseCustomEditor" ||
                path[1] == "CustomEditorType"))
                return false;
            return true;
        }
        public void DisposeEditor(UIElement rawEditor)
        {
            if(rawEditor is ContextEditor)
            {
                var editor = (ContextEditor)rawEditor;
                // Ends any edit still in progress, passing true. Elements that are not a
                // ContextEditor are ignored.
                editor.EndEdit(true);
            }
        }

        public UIElement CreateHeaderView()
        {
            // Bold white centered text on a solid blue border.
            return new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(255, 39, 109, 163)),
                Child = new TextBlock
                {
                    Text = "START RULE",
                    FontWeight = FontWeights.Bold,
                    FontSize = 20,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                },
            };
        }
        /// <summary>
        /// The header holds nothing that needs releasing.
        /// </summary>
        public void DisposeHeaderView(UIElement view)
        {
        }

        public IEditableRuleItem EditableItem
        {
            get { return this; }
        }
        public EditableRuleItemCommand[] Commands
        {
            get
            {
                // A new array is built on every get. It is empty when the designer is gone, the
                // root model is missing or its commands are null.
                var commands = new System.Collections.Generic.List<EditableRuleItemCommand>();

                var designer = this.GetDesigner();
                if(designer != null && designer.RootModel != null)
                {
                    commands.AddRange(designer.RootModel.Commands ?? new EditableRuleItemCommand[0]);
                }

                return commands.ToArray();
            }
        }

        #endregion

        #region overrides of IEditableRuleItem

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }

    #endregion /////////////////////////////////////////////////////////////////////
}

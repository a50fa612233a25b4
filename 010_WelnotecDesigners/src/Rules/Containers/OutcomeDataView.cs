/*
 * An abstract outcome panel for the rule designer that stays collapsed until Initialize supplies a
 * model. It then redraws on every property change of that model. It is visible only for a group
 * with no ParentGroup whose display data has result info; otherwise it collapses and skips the
 * subclass refresh. The panel also serves as its own editable step. CreateEditor builds a
 * ContextEditor for the model's rule session and the context type the subclass picks,
 * CreateHeaderView titles it, and the Done command clears the designer's current step. Initialize
 * must run before CreateEditor, which reads the model, and Dispose unsubscribes and drops the
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Linq.Expressions;

using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;

using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;

using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers
{
    public abstract class OutcomeDataView : Grid, IDisposable, IEditableRuleItem, IEditableRuleStep, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Set by Initialize and reset to null by Dispose.
        /// </summary>
        private AllGroupModel model = null;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="OutcomeDataView" /> class.
        /// </summary>
        public OutcomeDataView()
            : base()
        {
            // Starting collapsed keeps the panel hidden before Initialize has supplied a model.
            this.Visibility = Visibility.Collapsed;
        }

        internal void Initialize(AllGroupModel model)
        {
            if (model == null) throw new ArgumentNullException("model");

            this.model = model;
            // Removing before adding leaves exactly one subscription when Initialize is called
            // again with the same model.
            this.model.PropertyChanged -= new PropertyChangedEventHandler(OnModelPropertyChanged);
            this.model.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);

            // Performs the first draw immediately, without waiting for a property change.
            UpdateFromModel();
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            if (this.model != null)
            {
                // Delegates compare by target and method, so this new delegate instance still
                // removes the one added in Initialize.
                this.model.PropertyChanged -= new PropertyChangedEventHandler(OnModelPropertyChanged);
                this.model = null;
            }
        }

        #endregion

        #region Event handling

        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change, whatever its name, triggers a full visibility check and
            // refresh.
            this.UpdateFromModel();
        }

        private void UpdateFromModel()
        {
            // For example, a nested group that does have result info still collapses because its
            // ParentGroup is set.
            if (model.ParentGroup != null || !model.DisplayData.HasRuleResultInfo)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Visibility = Visibility.Visible;
                // The subclass refresh runs only in the visible case, so hidden panels keep their
                // last shown text.
                UpdateFromModel(model); // delegated to subclass
            }
        }

        #endregion

        #region IEditableRuleStep Overrides

        public UIElement CreateEditor()
        {
            // OK/Cancel buttons are hidden here because closing goes through the Done command in
            // Commands.
            ContextEditor contextEditor = new ContextEditor() { ShowOkCancelButtons = false, DisplayObjectEditors = false, EditorType = PropertyEditorType.ObjectFull, Margin = new Thickness(12.5) };
            // The context type is read at creation time, so the editor reflects whichever side the
            // last Change click selected.
            contextEditor.SetContextBuilder(new RuleOutcomeDataContextBuilder(this.model.RuleSessionId, this.GetLastContextType()));
            return contextEditor;
        }

        public void DisposeEditor(UIElement editor)
        {
            // Other element types are ignored, so nothing is ended for them.
            if (editor is ContextEditor)
            {
                ((ContextEditor)editor).EndEdit(true);
            }
        }

        /// <summary>
        /// The header title follows the same context type as the editor: "TRUE" or "FALSE" default
        /// outcome.
        /// </summary>
        public UIElement CreateHeaderView()
        {
            return new Border()
            {
                Background = new SolidColorBrush(Color.FromArgb(255, 39, 109, 163)),
                Child = new TextBlock()
                {
                    Text = (this.GetLastContextType() == RuleOutcomeDataContextType.True ? "EDIT 'TRUE' DEFAULT OUTCOME" : "EDIT 'FALSE' DEFAULT OUTCOME"),
                    FontWeight = FontWeights.Bold,
                    FontSize = 20,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }
            };
        }

        public void DisposeHeaderView(UIElement view)
        {
        }

        public IEditableRuleItem EditableItem { get { return this; } }

        /// <summary>
        /// Builds a fresh array on each read, holding a single Done command at the bottom right
        /// that calls CloseSelectionLayer.
        /// </summary>
        public EditableRuleItemCommand[] Commands { get { return new List<EditableRuleItemCommand>() { 
            new EditableRuleItemCommand("DONE", "Done", HorizontalAlignment.Right, VerticalAlignment.Bottom, this.CloseSelectionLayer, null)}.ToArray(); } }

        private void CloseSelectionLayer()
        {
            RuleDesigner designer = Extenders.GetProvidedStuff<RuleDesigner>(this);
            if (designer != null)
            {
                // Clearing the current step ends editing of this view. If no designer is provided,
                // nothing happens.
                designer.CurrentEditableStep = null;
            }
        }


        #endregion

        #region Abstract members

        public abstract UIElement StickToTarget { get; }

        protected abstract void UpdateFromModel(AllGroupModel model);

        protected abstract RuleOutcomeDataContextType GetLastContextType();

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // When there are no subscribers, no event args are created and nothing is raised.
            if (PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);

                PropertyChanged(this, args);
            }
        }

        #endregion
    }
}

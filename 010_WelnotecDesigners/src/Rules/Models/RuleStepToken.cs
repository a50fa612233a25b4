/*
 * Base class for the part tokens of a RuleStepModel. It keeps the owning model and turns the
 * explicitly implemented IEditableRuleItem editor calls into CreateView and ViewClosed calls.
 * CreateView receives the model's session and step ids, and both calls always pass false for their
 * flags. It also offers property-change notification to subclasses.
 */
using System;
using System.ComponentModel;
using Welnotec.Designers.Rules.Containers;
using Welnotec.Designers.Rules.Editors;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;
using DecisionsFramework;
using System.Windows;
using System.Windows.Controls;
using ApplicationCore = System.Windows.Application;

namespace Welnotec.Designers.Rules.Models
{
    public abstract class RuleStepToken : IEditableRuleItem, INotifyPropertyChanged
    {
        #region public RuleStepToken(RuleStepModel model)

        public RuleStepToken(RuleStepModel model)
        {
            // A token cannot exist without its owning step; null throws ArgumentNullException.
            if (model == null)
                throw new ArgumentNullException("model");

            this.model = model;
        }

        #endregion

        #region protected abstract UIElement CreateView(bool wizardMode, string ruleSessionId, string ruleStepId);

        protected RuleStepModel model;

        protected abstract UIElement CreateView(bool wizardMode, string ruleSessionId, string ruleStepId);
        protected abstract void ViewClosed(UIElement view, bool wizardMode, bool nextClicked);

        #endregion

        #region public virtual UIElement StickToTarget

        public virtual UIElement StickToTarget
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when it has subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IEditableRuleItem Members

        /// <summary>
        /// Explicit implementation, so editors are created only through the IEditableRuleItem
        /// interface.
        /// </summary>
        UIElement IEditableRuleItem.CreateEditor()
        {
            if (model == null)
                return null;

            return CreateView(false, model.RuleSessionId, model.Id);
        }

        void IEditableRuleItem.DisposeEditor(UIElement editor)
        {
            // Without a model nothing is passed on, and CreateEditor likewise returns null in that
            // case.
            if (model == null)
                return;

            ViewClosed(editor, false, false);
        }

        #endregion
    }
}

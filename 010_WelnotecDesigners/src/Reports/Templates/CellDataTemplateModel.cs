/*
 * Wraps one cell data template (text, field, image or spacer) as a bindable model that remembers
 * its owning cell model. It also supplies a command that hands such a model to a delegate. Each
 * subclass puts its concrete template in the shared template field, and DataTemplate and Style
 * read and write that field, so the base and typed views act on one object. ResetModel detaches
 * the model from its owner when the owning cell removes it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Utilities;

namespace Welnotec.Designers.Reports.Templates
{
    public abstract class CellDataTemplateModel : CellTemplateBaseModel
    {
        /// <summary>
        /// Each subclass constructor sets this; a missing template is replaced there by a new one,
        /// so it is not null after construction.
        /// </summary>
        protected CellDataTemplate template;

        public CellTemplateModel Owner { get; private set; }

        public override CellDataTemplate DataTemplate { get { return this.template; } }
        
        /// <summary>
        /// Data templates are leaves; only the owning cell model holds children.
        /// </summary>
        public override bool HasChildren { get { return false; } }

        public CellDataTemplateModel(CellTemplateModel owner)
            : base()
        {
            this.Owner = owner;
        }

        public override CellTemplateStyle Style
        {
            get 
            { 
                return template.Style;
            }
            set
            {
                // The style is stored and announced only when NotEquals reports a difference, so
                // assigning an equal style raises no event.
                if (CellTemplateStyleUtils.NotEquals(template.Style, value))
                {
                    template.Style = value;
                    this.OnPropertyChanged("Style");
                }
            }
        }

        public override void ResetModel()
        {
            base.ResetModel();
            // Cleared after the base reset so a removed model no longer points back at its former
            // cell.
            this.Owner = null;
        }
    }
    
    public class CellDataTemplateModelCommand : ICommand
    {

        #region Constructors

        public CellDataTemplateModelCommand(Action<CellDataTemplateModel> action)
        {
            this.action = action;
        }

        #endregion

        #region ICommand members

        /// <summary>
        /// False for null, for any other parameter type, and when no action was given.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return (parameter is CellDataTemplateModel) && this.action != null;
        }
        
        public event EventHandler CanExecuteChanged;
        
        public void Execute(object parameter)
        {
            // Callers check CanExecute first: a parameter of another type makes this cast throw,
            // while null passes straight through to the action.
            this.action((CellDataTemplateModel)parameter);
        }
        #endregion

        #region Private Methods

        private void OnCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }
        #endregion

        #region Internal members

        private Action<CellDataTemplateModel> action;

        #endregion
    }
}

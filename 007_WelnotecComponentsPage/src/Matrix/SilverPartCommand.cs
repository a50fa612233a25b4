using System;
using System.Windows.Input;

namespace Welnotec.Components.Page.Matrix
{
    /// <summary>
    /// A command of a page part (the matrix toolbar's edit, search, export, refresh and save
    /// buttons bind to these): it runs its action and can always run.
    /// </summary>
    public class SilverPartCommand : ICommand
    {
        private readonly Action action;

        public SilverPartCommand(Action action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return action != null;
        }

        public void Execute(object parameter)
        {
            action();
        }
    }
}

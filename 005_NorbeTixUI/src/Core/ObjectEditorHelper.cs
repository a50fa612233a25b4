namespace NorbeTix.UI.Core
{
    using System;
    using NorbeTix.UI.Contexts;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.Utilities;
    using NorbeTix.UI.Controls.Layers;
    using NorbeTix.UI.Controls;
    using System.Windows;

    /// <summary>
    /// Executes an IObjectEditor
    /// </summary>
    public static class ObjectEditorHelper
    {
        /// <summary>
        /// This method extension to the EditorInformation class used to execute the IObjectEditor it represents.
        /// </summary>
        /// <param name="information">EditorInformation.</param>
        /// <param name="context">The entry point of the INotifyPropertyChanged.</param>
        /// <param name="completedCallback">A optional callback.</param>
        public static void Execute(this EditorInformation information, ISilverContext context, IContextProvider provider, Action<IObjectEditor> completedCallback = null)
        {
            ExecuteObjectEditor(information, context, provider, completedCallback); // alias
        }

        /// <summary>
        /// This method executes a IObjectEditor.  This creates and attaches the IObjectEditor's UIElement to the SilverWindow
        /// and has the editor attach itself to the INotifyPropertyChanged.
        /// </summary>
        /// <param name="information">EditorInformation.</param>
        /// <param name="context">The entry point of the INotifyPropertyChanged.</param>
        /// <param name="completedCallback">A optional callback.</param>
        public static void ExecuteObjectEditor(EditorInformation information, ISilverContext context, IContextProvider provider, Action<IObjectEditor> completedCallback = null)
        {
            IObjectEditor editor = null;
            try
            {
                // A null result and a failed instantiation both surface as the same
                // InvalidOperationException, with the cause kept as the inner exception.
                editor = TypeUtilities.InstantiateFromString<IObjectEditor>(information.EditorClassName);
                if (editor == null)
                    throw new NullReferenceException();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Could not create IObjectEditor.", ex);
            }

            // Closes any open context menu before the editor opens.
            ContextMenuView.HideMenu();

            // The callback is attached before the editor is initialized or shown, so a completion
            // raised during Initialize or Execute still reaches it.
            if (completedCallback != null)
                editor.Completed += completedCallback;

            if (editor is IObjectEditorCustomUI)
            {
                // A custom-UI editor is initialized and then runs itself; no SilverWindow is
                // created for it.
                editor.Initialize(context, provider, information);
                ((IObjectEditorCustomUI)editor).Execute(context);
            }
            else
            {
                // A non-custom editor must be a UIElement, since it is hosted as the window
                // content; the cast below is to FrameworkElement.
                if (!(editor is UIElement))
                    throw new InvalidOperationException("IObjectEditor is not an UIElement.");
                
                SilverWindow wnd = new SilverWindow((FrameworkElement)editor) { CanResize = true, Title = information.Name };
                // The editor raises no Completed of its own; closing its window (the frame's X)
                // completes it, which its caller takes as a cancel.
                if (completedCallback != null)
                    wnd.Closed += (s, a) => completedCallback(editor);
                // Initialize runs after the window wraps the editor but before it is shown.
                editor.Initialize(context, provider, information);
                wnd.Show();
            }
        }
    }
}

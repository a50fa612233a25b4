/*
 * Base for object editors: it stores the context, context provider and editor information handed
 * to Initialize and lets derived classes signal that editing finished. The three properties have
 * protected setters, and Initialize is virtual, so an override that skips the base call leaves
 * them unset. OnCompleted passes this editor to the Completed subscribers through
 * SilverDispatcher.Send.
 */
using System;
using NorbeTix.UI.Contexts;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Core
{
    public abstract class BaseObjectEditor : IObjectEditor, IEditor
    {
        #region Private fields
        private Action<IObjectEditor> completedHandler;
        private ISilverContext _SilverContext;
        private IContextProvider _ContextProvider;
        private EditorInformation _EditorInformation;
        #endregion

        #region Properties
        public ISilverContext SilverContext
        {
            get => _SilverContext;
            protected set => _SilverContext = value;
        }

        public IContextProvider ContextProvider
        {
            get => _ContextProvider;
            protected set => _ContextProvider = value;
        }

        public EditorInformation EditorInformation
        {
            get => _EditorInformation;
            protected set => _EditorInformation = value;
        }

        #endregion

        #region Events
        public event Action<IObjectEditor> Completed
        {
            add { this.completedHandler = (Action<IObjectEditor>) Delegate.Combine(this.completedHandler, value); }
            remove { this.completedHandler = (Action<IObjectEditor>) Delegate.Remove(this.completedHandler, value); }
        }
        #endregion

        #region Public methods
        public virtual void Initialize(ISilverContext context, IContextProvider provider,
            EditorInformation information)
        {
            this.SilverContext = context;
            this.ContextProvider = provider;
            this.EditorInformation = information;
        }

        /// <summary>
        /// Does nothing when nobody has subscribed to Completed; otherwise the whole subscriber
        /// list is handed to SilverDispatcher.Send with this editor as its argument.
        /// </summary>
        protected void OnCompleted()
        {
            if (this.completedHandler == null)
                return;
            SilverDispatcher.Send<IObjectEditor>(this.completedHandler, this);
        }
        #endregion
    }
}

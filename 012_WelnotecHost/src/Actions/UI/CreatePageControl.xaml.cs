/*
 * Registers a page-creation context for an entity on the server from a background thread, then, on
 * the UI thread, binds the embedded contextEditor to it through a RemoteContextBuilder. The
 * returned id is kept in editingContext. EditingContext exposes it, and Dispose unregisters it on
 * another background thread. Until the server call in Initialize returns, editingContext is null,
 * so EditingContext reads as null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Core;

namespace Welnotec.Host.Actions.UI
{
    public partial class CreatePageControl : IDisposable
    {
        string editingContext;

        public CreatePageControl()
        {
            InitializeComponent();
            
        }

        public void Initialize(string entityId, bool isPublicPage)
        {
            SilverDispatcher.StartSafeThread
            (   ()=>
                {
                    editingContext = SilverServices.PageService.RegisterPageContextInfo(SilverServices.Context, entityId, isPublicPage);
                    SilverDispatcher.SafeSend(()=>
                        contextEditor.SetContextBuilder(new RemoteContextBuilder(editingContext)));
                }
            );
        }

        public string EditingContext
        {
            get
            {
                return this.editingContext;
            }
        }
        public void Dispose()
        {
            SilverDispatcher.StartThread
            (()=>                 
                 SilverServices.PageService.UnRegisterPageContextInfo(SilverServices.Context, this.editingContext)
            );
        }

        /// <summary>
        /// The hosting dialog calls this to refuse OK while the editor reports issues.
        /// </summary>
        internal DecisionsFramework.ValidationIssue[] GetCurrentValidationIssues()
        {
            return contextEditor.GetCurrentValidationIssues();
        }
    }
}

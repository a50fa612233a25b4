/*
 * Fetches and routes hints for a report viewer part, which it holds only weakly. GetHints asks the
 * hints service for hints tied to the part's report context id. ShowHint offers a hint to the
 * part's view selector first, then its action bar. Both methods return null or false once the part
 * has been collected.
 */
using System;
using DecisionsFramework.Design.Hints;
using DecisionsFramework.Design.Hints.ReportView;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI;

namespace Welnotec.Components.Page.ReportViewer.Hints
{
    public sealed class ReportViewerHintsHandler : IHintsHandler
    {
        /// <summary>
        /// A weak reference means the handler does not keep the part alive.
        /// </summary>
        WeakReference partReference;
        public ReportViewerHintsHandler(ReportViewerPart part)
        {
            if (part == null) throw new ArgumentNullException("part");
            this.partReference = new WeakReference(part);
        }

        public HintsSearchResult GetHints()
        {
            // The part can be collected after IsAlive is checked, so Target may still be null; the
            // null check below covers that case.
            ReportViewerPart part = this.partReference.IsAlive ? this.partReference.Target as ReportViewerPart : null;
            if (part == null) return null;
            HintsServiceClient client = new HintsServiceClient();
            HintsSearchResult result = client.GetHints(
                SilverServices.Context, new DataPair()
                {
                    Name = "context",
                    OutputValue = new ReportViewHintContext() { ReportViewContextId = part.ReportContextId },
                });
            return result;
        }

        public bool ShowHint(AbstractHintData hint)
        {
            ReportViewerPart part = this.partReference.IsAlive ? this.partReference.Target as ReportViewerPart : null;
            if (part == null) return false;
            // The first component to accept the hint ends the search, so the action bar is asked
            // only if the selector declines or is absent.
            if (part.reportViewSelector != null)
            {
                if(part.reportViewSelector.CanHandleHint(hint)) return true;
            }
            if (part.actionBar != null)
            {
                if (part.actionBar.CanHandleHint(hint)) return true;
            }
            return false;
        }
    }
}

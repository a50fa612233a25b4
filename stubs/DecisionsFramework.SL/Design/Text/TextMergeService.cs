// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// TextMergeService (text merges run with given input data: merged text, HTML, PDF and DOC output, cell merges, preview kinds) and its client, which reaches the implementation registered with
// ServiceClientFactory (no server here).
using DecisionsFramework.Design.Text.Cells;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Text
{
    public partial interface ITextMergeServiceContract
    {
        TextMergePreviewOptions GetTextMergePreviewOptions(AbstractUserContext userContext, string textMergeId);
        string DoTextMerge(AbstractUserContext userContext, string textMergeId, DataPair[] inputs);
        string DoHTMLMerge(AbstractUserContext userContext, string textMergeId, DataPair[] inputs);
        byte[] DoPDFMerge(AbstractUserContext userContext, string textMergeId, DataPair[] inputs);
        byte[] DoDOCMerge(AbstractUserContext userContext, string textMergeId, DataPair[] inputs);
        CellsMergeResult DoCellsMerge(AbstractUserContext userContext, string cellsMergeId, DataPair[] inputs);
        string GetCellsMergeHTMLOutputUrl(AbstractUserContext userContext, string cellsMergeId, string inputsContextId);
    }

    public partial class TextMergeServiceClient : ServiceClientBase<ITextMergeServiceContract>
    {
        public TextMergePreviewOptions GetTextMergePreviewOptions(AbstractUserContext userContext, string textMergeId)
        {
            return Invoke("GetTextMergePreviewOptions", s => s.GetTextMergePreviewOptions(userContext, textMergeId));
        }

        public string DoTextMerge(AbstractUserContext userContext, string textMergeId, DataPair[] inputs)
        {
            return Invoke("DoTextMerge", s => s.DoTextMerge(userContext, textMergeId, inputs));
        }

        public string DoHTMLMerge(AbstractUserContext userContext, string textMergeId, DataPair[] inputs)
        {
            return Invoke("DoHTMLMerge", s => s.DoHTMLMerge(userContext, textMergeId, inputs));
        }

        public byte[] DoPDFMerge(AbstractUserContext userContext, string textMergeId, DataPair[] inputs)
        {
            return Invoke("DoPDFMerge", s => s.DoPDFMerge(userContext, textMergeId, inputs));
        }

        public byte[] DoDOCMerge(AbstractUserContext userContext, string textMergeId, DataPair[] inputs)
        {
            return Invoke("DoDOCMerge", s => s.DoDOCMerge(userContext, textMergeId, inputs));
        }

        public CellsMergeResult DoCellsMerge(AbstractUserContext userContext, string cellsMergeId, DataPair[] inputs)
        {
            return Invoke("DoCellsMerge", s => s.DoCellsMerge(userContext, cellsMergeId, inputs));
        }

        public string GetCellsMergeHTMLOutputUrl(AbstractUserContext userContext, string cellsMergeId, string inputsContextId)
        {
            return Invoke("GetCellsMergeHTMLOutputUrl", s => s.GetCellsMergeHTMLOutputUrl(userContext, cellsMergeId, inputsContextId));
        }
    }
}

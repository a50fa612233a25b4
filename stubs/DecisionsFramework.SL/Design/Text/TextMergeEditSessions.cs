// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the TextMergeEditService operations the
// text and cells merge designers of part 010 call (an editing session on the server per open text merge), reaching the
// implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Text.Cells;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Text
{
    public partial interface ITextMergeEditServiceContract
    {
        string OpenTextMergeForEditing(AbstractUserContext userContext, string textMergeId);
        void CancelTextMergeEdit(AbstractUserContext userContext, string sessionId);
        string GetTextFromTextMerge(AbstractUserContext userContext, string sessionId);
        void SaveTextMerge(AbstractUserContext userContext, string sessionId, string text);
        void SaveTextMergeWithPreview(AbstractUserContext userContext, string sessionId, string text, byte[] preview, byte[] thumbnail);
        string GetEditContextForTextMerge(AbstractUserContext userContext, string sessionId);
        DataDescription[] GetTextMergeInputs(AbstractUserContext userContext, string textMergeId);
        string RegisterContextProviderForInputs(AbstractUserContext userContext, string textMergeId);
        string DoTextMergeWithEditingData(AbstractUserContext userContext, string textMergeId, string inputsContextId);
        string DoHtmlMergeWithEditingData(AbstractUserContext userContext, string textMergeId, string inputsContextId);
        byte[] DoPDFMergeWithEditingData(AbstractUserContext userContext, string textMergeId, string inputsContextId);
        byte[] DoDOCMergeWithEditingData(AbstractUserContext userContext, string textMergeId, string inputsContextId);
        CellsMergeResult DoCellsMergeWithEditingData(AbstractUserContext userContext, string cellsMergeId, string inputsContextId);
        string[] GetCalculatedFields(AbstractUserContext userContext);
        string[] GetFactoryCategories(AbstractUserContext userContext, string sessionId, string path);
        DataDescription[] GetFactoryDataDescriptions(AbstractUserContext userContext, string sessionId, string path);
        string[] GetDynamicTreeCategories(AbstractUserContext userContext, string sessionId, string path);
        string[] GetDynamicTreeDataNodes(AbstractUserContext userContext, string sessionId, string path);
        TableTemplate GetTableTemplateFromCellsMerge(AbstractUserContext userContext, string sessionId);
        void SetCellsMergeTableTemplate(AbstractUserContext userContext, string contextId, TableTemplate template);
        void SaveCellsMerge(AbstractUserContext userContext, string sessionId, TableTemplate template);
        void SaveCellsMergeWithPreview(AbstractUserContext userContext, string sessionId, TableTemplate template, byte[] preview, byte[] thumbnail);
    }

    public partial class TextMergeEditServiceClient
    {
        public string OpenTextMergeForEditing(AbstractUserContext userContext, string textMergeId)
        { return Invoke("OpenTextMergeForEditing", s => s.OpenTextMergeForEditing(userContext, textMergeId)); }

        public void CancelTextMergeEdit(AbstractUserContext userContext, string sessionId)
        { Invoke("CancelTextMergeEdit", s => s.CancelTextMergeEdit(userContext, sessionId)); }

        public string GetTextFromTextMerge(AbstractUserContext userContext, string sessionId)
        { return Invoke("GetTextFromTextMerge", s => s.GetTextFromTextMerge(userContext, sessionId)); }

        public void SaveTextMerge(AbstractUserContext userContext, string sessionId, string text)
        { Invoke("SaveTextMerge", s => s.SaveTextMerge(userContext, sessionId, text)); }

        public void SaveTextMergeWithPreview(AbstractUserContext userContext, string sessionId, string text, byte[] preview, byte[] thumbnail)
        { Invoke("SaveTextMergeWithPreview", s => s.SaveTextMergeWithPreview(userContext, sessionId, text, preview, thumbnail)); }

        public string GetEditContextForTextMerge(AbstractUserContext userContext, string sessionId)
        { return Invoke("GetEditContextForTextMerge", s => s.GetEditContextForTextMerge(userContext, sessionId)); }

        public DataDescription[] GetTextMergeInputs(AbstractUserContext userContext, string textMergeId)
        { return Invoke("GetTextMergeInputs", s => s.GetTextMergeInputs(userContext, textMergeId)); }

        public string RegisterContextProviderForInputs(AbstractUserContext userContext, string textMergeId)
        { return Invoke("RegisterContextProviderForInputs", s => s.RegisterContextProviderForInputs(userContext, textMergeId)); }

        public string DoTextMergeWithEditingData(AbstractUserContext userContext, string textMergeId, string inputsContextId)
        { return Invoke("DoTextMergeWithEditingData", s => s.DoTextMergeWithEditingData(userContext, textMergeId, inputsContextId)); }

        public string DoHtmlMergeWithEditingData(AbstractUserContext userContext, string textMergeId, string inputsContextId)
        { return Invoke("DoHtmlMergeWithEditingData", s => s.DoHtmlMergeWithEditingData(userContext, textMergeId, inputsContextId)); }

        public byte[] DoPDFMergeWithEditingData(AbstractUserContext userContext, string textMergeId, string inputsContextId)
        { return Invoke("DoPDFMergeWithEditingData", s => s.DoPDFMergeWithEditingData(userContext, textMergeId, inputsContextId)); }

        public byte[] DoDOCMergeWithEditingData(AbstractUserContext userContext, string textMergeId, string inputsContextId)
        { return Invoke("DoDOCMergeWithEditingData", s => s.DoDOCMergeWithEditingData(userContext, textMergeId, inputsContextId)); }

        public CellsMergeResult DoCellsMergeWithEditingData(AbstractUserContext userContext, string cellsMergeId, string inputsContextId)
        { return Invoke("DoCellsMergeWithEditingData", s => s.DoCellsMergeWithEditingData(userContext, cellsMergeId, inputsContextId)); }

        public string[] GetCalculatedFields(AbstractUserContext userContext)
        { return Invoke("GetCalculatedFields", s => s.GetCalculatedFields(userContext)); }

        public string[] GetFactoryCategories(AbstractUserContext userContext, string sessionId, string path)
        { return Invoke("GetFactoryCategories", s => s.GetFactoryCategories(userContext, sessionId, path)); }

        public DataDescription[] GetFactoryDataDescriptions(AbstractUserContext userContext, string sessionId, string path)
        { return Invoke("GetFactoryDataDescriptions", s => s.GetFactoryDataDescriptions(userContext, sessionId, path)); }

        public string[] GetDynamicTreeCategories(AbstractUserContext userContext, string sessionId, string path)
        { return Invoke("GetDynamicTreeCategories", s => s.GetDynamicTreeCategories(userContext, sessionId, path)); }

        public string[] GetDynamicTreeDataNodes(AbstractUserContext userContext, string sessionId, string path)
        { return Invoke("GetDynamicTreeDataNodes", s => s.GetDynamicTreeDataNodes(userContext, sessionId, path)); }

        public TableTemplate GetTableTemplateFromCellsMerge(AbstractUserContext userContext, string sessionId)
        { return Invoke("GetTableTemplateFromCellsMerge", s => s.GetTableTemplateFromCellsMerge(userContext, sessionId)); }

        public void SetCellsMergeTableTemplate(AbstractUserContext userContext, string contextId, TableTemplate template)
        { Invoke("SetCellsMergeTableTemplate", s => s.SetCellsMergeTableTemplate(userContext, contextId, template)); }

        public void SaveCellsMerge(AbstractUserContext userContext, string sessionId, TableTemplate template)
        { Invoke("SaveCellsMerge", s => s.SaveCellsMerge(userContext, sessionId, template)); }

        public void SaveCellsMergeWithPreview(AbstractUserContext userContext, string sessionId, TableTemplate template, byte[] preview, byte[] thumbnail)
        { Invoke("SaveCellsMergeWithPreview", s => s.SaveCellsMergeWithPreview(userContext, sessionId, template, preview, thumbnail)); }
    }
}

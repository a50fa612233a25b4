// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the merge editor's model (the two
// objects being merged, as the server registers them in editing contexts) and the MergeEditorService client that
// part 012's merge editor calls; it reaches the implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    /// <summary>Two objects to merge: the one kept and the one deleted, each in its editing context.</summary>
    public partial class MergeEditorModel
    {
        /// <summary>The merge action the server runs on accept; empty when the caller saves the result itself.</summary>
        public string MergeEditActionUniqueName { get; set; }
        public string ContextIdObjectToKeep { get; set; }
        public string ContextIdObjectToDelete { get; set; }
        public string ObjectToKeepGenerator { get; set; }
        public string ObjectToDeleteGenerator { get; set; }
        public string ObjectToKeepCreatedBy { get; set; }
        public string ObjectToKeepCreatedDate { get; set; }
        public string ObjectToDeleteCreatedBy { get; set; }
        public string ObjectToDeleteCreatedDate { get; set; }
    }

    public partial interface ICommonActionServiceContract
    {
        MergeEditorModel RegisterMergeEditorsObjectActionContextID(AbstractUserContext userContext, string actionUniqueName, bool switched);
    }

    public partial class CommonActionServiceClient
    {
        /// <summary>Registers the merge action's two objects for editing and returns their model.</summary>
        public MergeEditorModel RegisterMergeEditorsObjectActionContextID(AbstractUserContext userContext, string actionUniqueName, bool switched)
        {
            return Invoke("RegisterMergeEditorsObjectActionContextID", s => s.RegisterMergeEditorsObjectActionContextID(userContext, actionUniqueName, switched));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.MergeEditor
{
    public partial interface IMergeEditorServiceContract
    {
        MergeEditorModel GetMergeEditorModel(AbstractUserContext userContext, DataPair objectToKeep, DataPair objectToDelete, bool switched);
        MergeEditorModel SwitchMergeEditorOjects(AbstractUserContext userContext, string mergeEditActionUniqueName, bool switched);
    }

    public partial class MergeEditorServiceClient : ServiceClientBase<IMergeEditorServiceContract>
    {
        /// <summary>Registers the two objects for editing; switched swaps which one is kept.</summary>
        public MergeEditorModel GetMergeEditorModel(AbstractUserContext userContext, DataPair objectToKeep, DataPair objectToDelete, bool switched)
        {
            return Invoke("GetMergeEditorModel", s => s.GetMergeEditorModel(userContext, objectToKeep, objectToDelete, switched));
        }

        public MergeEditorModel SwitchMergeEditorOjects(AbstractUserContext userContext, string mergeEditActionUniqueName, bool switched)
        {
            return Invoke("SwitchMergeEditorOjects", s => s.SwitchMergeEditorOjects(userContext, mergeEditActionUniqueName, switched));
        }
    }
}

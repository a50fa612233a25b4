// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): types the form components of part
// 006 name (called members only): comments of a folder and their service, the base class of folder entities, the
// user-defined data structure type, and the current time as the platform gives it.
using System;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Comment
{
    /// <summary>A comment left on a folder.</summary>
    public partial class Comment
    {
        public string CommentDescription { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOnDate { get; set; }
    }

    public partial interface ICommentServiceContract
    {
        Comment[] GetFolderComments(AbstractUserContext userContext, string folderId);
    }

    public partial class CommentServiceClient : ServiceClientBase<ICommentServiceContract>
    {
        public Comment[] GetFolderComments(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetFolderComments", s => s.GetFolderComments(userContext, folderId));
        }
    }
}

namespace DecisionsFramework.ServiceLayer
{
    /// <summary>Base class of the entities that live in a folder.</summary>
    public abstract partial class AbstractFolderEntity
    {
    }
}

namespace DecisionsFramework.Design.DataStructure
{
    /// <summary>A data structure the user defined; its full name identifies the entity type of defined types.</summary>
    public partial class DefinedDataStructure
    {
    }
}

namespace DecisionsFramework.Utilities
{
    public static partial class DateUtilities
    {
        /// <summary>The current local time.</summary>
        public static DateTime Now()
        {
            return DateTime.Now;
        }
    }
}

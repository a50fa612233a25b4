// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): data and editor types the form
// components of part 006 use (called members only): a dynamic object of a user-defined type, the tile result a
// flow hands a tile label, and the property grid editor attributes for link arrays and folders.
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Flow.Mapping
{
    /// <summary>An object of a user-defined (not .NET) type: its type and its field values by name.</summary>
    public partial class DynamicObject
    {
        public DecisionsDefinedType Type { get; set; }
        public DataPair[] Data { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.CoreSteps.Metro
{
    public enum TileVerticalAlign
    {
        Top,
        Middle,
        Bottom,
        Center = Middle
    }

    public enum TileHorizontalAlign
    {
        Left,
        Center,
        Right
    }

    /// <summary>What a tile flow returns: the tile to show, the entity it stands for, and the flow's outputs.</summary>
    public partial class TileReturn
    {
        public AbstractTileReturn TileDetails { get; set; }
        public string EntityId { get; set; }
        public string EntityTypeName { get; set; }
        public DataPair[] ResultData { get; set; }
    }

    /// <summary>A tile that shows a text.</summary>
    public partial class TileLabel : AbstractTileReturn
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public NorbeTix.UI.Utilities.DesignerColor FontColor { get; set; }
        public TileVerticalAlign VerticalAlign { get; set; }
        public TileHorizontalAlign HorizontalAlign { get; set; }
    }
}

namespace DecisionsFramework.Design.Properties.Attributes
{
    /// <summary>
    /// Edits an array as a list of links (Welnotec.Editors.LinkArrayEditor); the editor reads canAdd, canDelete,
    /// canMove and sortOrder from the editor data, and edits by default. The fifth argument is not "can edit" (every
    /// caller passes false, the data grid's Columns among them, which only editing changes), so it is not handed on.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple = false)]
    public class LinkArrayEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public LinkArrayEditorAttribute(bool canAdd, bool canRemove, bool canReorder, ArraySortOrder sortOrder, bool fifthArgument)
            : base(ClientEditors.Name("LinkArrayEditor"))
        {
            CanAdd = canAdd;
            CanRemove = canRemove;
            CanReorder = canReorder;
            SortOrder = sortOrder;
        }

        public bool CanAdd { get; set; }
        public bool CanRemove { get; set; }
        public bool CanReorder { get; set; }
        public ArraySortOrder SortOrder { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object>
            {
                { "canAdd", CanAdd }, { "canDelete", CanRemove }, { "canMove", CanReorder }, { "sortOrder", SortOrder }
            };
        }
    }

    /// <summary>
    /// Edits a folder id property with the folder picker (Welnotec.Editors.FolderPickerEditor); keeps the entity type
    /// the folder must hold, the root folder, the folder's role and which folders are shown. The editor is handed the
    /// root ("rootFolderId", else "rootSystemFolder"), the one setting the client's folder picker takes.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple = false)]
    public class FolderPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public FolderPickerEditorAttribute()
            : base(ClientEditors.Name("FolderPickerEditor"))
        {
        }

        public FolderPickerEditorAttribute(DecisionsFramework.ServiceLayer.Services.Folder.SystemFolder rootSystemFolder)
            : this()
        {
            RootSystemFolder = rootSystemFolder;
        }

        public FolderPickerEditorAttribute(string rootFolderId, PickerFolderVisibility visibility)
            : this()
        {
            RootFolderId = rootFolderId;
            Visibility = visibility;
        }

        public FolderPickerEditorAttribute(string entityTypeName, string rootFolderId, string folderType)
            : this()
        {
            EntityTypeName = entityTypeName;
            RootFolderId = rootFolderId;
            FolderType = folderType;
        }

        public FolderPickerEditorAttribute(string entityTypeName, string rootFolderId, string folderType, PickerFolderVisibility visibility)
            : this(entityTypeName, rootFolderId, folderType)
        {
            Visibility = visibility;
        }

        public string EntityTypeName { get; set; }
        public string RootFolderId { get; set; }
        public DecisionsFramework.ServiceLayer.Services.Folder.SystemFolder? RootSystemFolder { get; set; }
        public string FolderType { get; set; }
        public PickerFolderVisibility Visibility { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object> { { "rootFolderId", RootFolderId }, { "rootSystemFolder", RootSystemFolder } };
        }
    }
}

namespace DecisionsFramework.Design.Properties
{
    public delegate void ContextProviderEditCompleteEventHandler(IContextProvider sender, ContextProviderEditCompleteEventArgs args);

    /// <summary>How the edit of a context ended, handed to AfterEditComplete.</summary>
    public class ContextProviderEditCompleteEventArgs : System.EventArgs
    {
        public ContextProviderEditCompleteEventArgs(EditCompleteType result)
        {
            Result = result;
        }

        public EditCompleteType Result { get; private set; }
    }

    public static partial class ContextProviderEditCompleteExtensions
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IContextProvider, HandlerHolder> handlers =
            new System.Runtime.CompilerServices.ConditionalWeakTable<IContextProvider, HandlerHolder>();

        private sealed class HandlerHolder
        {
            public ContextProviderEditCompleteEventHandler Handler;
        }

        extension(IContextProvider provider)
        {
            /// <summary>Handlers told, after EditComplete, how the edit of this context ended.</summary>
            public ContextProviderEditCompleteEventHandler AfterEditComplete
            {
                get { return handlers.GetOrCreateValue(provider).Handler; }
                set { handlers.GetOrCreateValue(provider).Handler = value; }
            }
        }

        private static void RaiseAfterEditComplete(IContextProvider provider, EditCompleteType type)
        {
            HandlerHolder holder;
            if (handlers.TryGetValue(provider, out holder) && holder.Handler != null)
                holder.Handler(provider, new ContextProviderEditCompleteEventArgs(type));
        }
    }
}

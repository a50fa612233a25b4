/*
 * Models one node of a navigation tree, built from one of several folder data shapes or from a
 * label plus a child-loading delegate. Each folder-based constructor marks the node as a folder
 * entity by setting EntityId to FolderId, which turns on IsEntity and with it the action and
 * refresh calls routed to NavigationItemStorage. Children are never held here: each read of
 * Children asks NavigationItemStorage, which is handed this node, and the stored loader is exposed
 * through Loader. Alias and IsPinned raise PropertyChanged, always on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Interfaces;
using DecisionsFramework.ServiceLayer.Services.Engine.ActiveInstances;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Host.LocalServices;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Services.DataStores;
using DecisionsFramework.ServiceLayer.Services.Folder.Designer;
using DecisionsFramework.ServiceLayer.Services.Folder.NavigationData;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using NorbeTix.UI;
using System.Diagnostics;

namespace Welnotec.Host.NavigationData
{
    /// <summary>
    /// Represents node in navigation tree.
    /// </summary>
    public class NavigationItem : INotifyPropertyChanged
    {
        #region Fields
 
        /// <summary>
        /// Assigned only by constructors; the folder-based ones all use
        /// NavigationItemStorage.LoadChildren, the label-based ones take the caller's delegate.
        /// </summary>
        private Func<NavigationItem, IEnumerable<NavigationItem>> loader;
        /// <summary>
        /// Backing field for Alias; null means Alias falls back to CustomLabel, then Label.
        /// </summary>
        private string @alias;
        #endregion

        #region Constructors

        public NavigationItem()
        {
            // FolderId starts empty rather than null, and both lists are allocated here, so every
            // constructor chained through this one yields non-null lists.
            this.FolderId             = string.Empty;
            this.ShowInMenus          = true;
            this.VirtualParents       = new List<string>();
            this.InitializationOrder  = new List<string>();
        }

        public NavigationItem(FolderForTree folder)
            : this()
        {
            this.HasChildren          = folder.HasSubFolders;
            this.FolderId             = folder.FolderID;
            // A null EntityFolderID becomes an empty ParentId so the parent id is never null for
            // nodes built from FolderForTree.
            this.ParentId             = folder.EntityFolderID == null ? string.Empty : folder.EntityFolderID;
            this.EntityClassName      = typeof(Folder).FullName;
            this.EntityId             = this.FolderId;
            this.Label                = folder.FolderName;
            this.Alias                = folder.Alias;
            this.ShowInTree           = folder.ShowInTree;
            this.SubMenuBehavior      = folder.SubMenuBehavior;
            this.SubMenuGroupName     = folder.SubMenuGroupName;
            this.IsFavorite           = folder.IsFavorite;
            this.IsPinned             = folder.IsPinned;
            this.loader               = NavigationItemStorage.LoadChildren;
        }

        public NavigationItem(string folderId, FolderViewData folderViewData)
            : this()
        {
            // With null view data only the defaults apply: FolderId stays empty and EntityId null,
            // so the node is not an entity and has no loader.
            if (folderViewData != null)
            {
                this.FolderId = folderId;
                // The first entry of Parents is taken as the parent; with no parents ParentId is
                // empty.
                this.ParentId = folderViewData.Parents.Length != 0 ? folderViewData.Parents[0].FolderId : string.Empty;
                this.EntityClassName = typeof (Folder).FullName;
                this.EntityId = this.FolderId;
                this.Label = folderViewData.FolderName;
                this.ShowInTree = folderViewData.ShowInTree;
                this.IsFavorite = folderViewData.IsFavorite;
                this.IsPinned = folderViewData.IsPinned;
                this.loader = NavigationItemStorage.LoadChildren;
            }
        }

        public NavigationItem(SubFolderViewData subFolderData)
            : this()
        {
            this.FolderId             = subFolderData.FolderId;
            this.EntityClassName      = typeof(Folder).FullName;
            this.EntityId             = this.FolderId;
            this.Label                = subFolderData.FolderDisplayName;
            // ShowInTree is always true here and ParentId is left unset (null), unlike the
            // FolderForTree constructor.
            this.ShowInTree           = true;
            this.HasChildren          = subFolderData.HasSubFolders;
            this.SubMenuBehavior      = subFolderData.SubMenuBehavior;
            this.SubMenuGroupName     = subFolderData.SubMenuGroupName;
            this.IsFavorite           = subFolderData.IsFavorite;
            this.loader               = NavigationItemStorage.LoadChildren;
        }

        public NavigationItem(ParentFolderData parentFolderData)
            : this()
        {
            this.FolderId             = parentFolderData.FolderId;
            this.EntityClassName      = typeof(Folder).FullName;
            this.EntityId             = this.FolderId;
            this.Label                = parentFolderData.FolderDisplayName;
            this.ShowInTree           = parentFolderData.ShowInTree;
            // HasChildren is forced to true rather than read from the parent data.
            this.HasChildren          = true;
            this.IsFavorite           = parentFolderData.IsFavorite;
            this.loader               = NavigationItemStorage.LoadChildren;
        }

        public NavigationItem(string label, Func<NavigationItem, IEnumerable<NavigationItem>> loader, string folderId)
            : this(label, loader, folderId, false)
        { }

        public NavigationItem(string label, Func<NavigationItem, IEnumerable<NavigationItem>> loader, string folderId, bool autoLoad)
            : this()
        {
            // EntityClassName and EntityId stay null, so IsEntity is false: GetActions and
            // GetActionHeaders return empty arrays and Refresh does nothing.
            this.FolderId = folderId;
            this.Label    = label;
            this.loader   = loader;

            // The loader is assigned before this point, so loading children during construction
            // can use it.
            if (autoLoad)
            {
                EnsureChildren();
            }
        }
        #endregion

        #region Properties
              
        /// <summary>
        /// Reads Children only for its side effect of triggering NavigationItemStorage.GetChildren;
        /// the result is discarded.
        /// </summary>
        internal void EnsureChildren()
        {
            var children = Children;
        }

        public string FolderId { get; protected set; }
        public string ParentId { get; set; }
        /// <summary>
        /// Full class name of the DecisionsFramework.ServiceLayer.Services.Folder.Entity instance, Null - none.
        /// </summary>
        public string EntityClassName { get; private set; }
        /// <summary>
        /// For actual navigation items stores the same data as FolderId. Null - none.
        /// </summary>
        public string EntityId { get; private set; }

        /// <summary>
        /// Stores ids of folders which contain this navigation item.
        /// </summary>
        public List<string> VirtualParents { get; private set; }
        /// <summary>
        /// Stores foldersIds objects which uses this navigation item as source for properties initialization.
        /// </summary>
        internal List<string> InitializationOrder { get; private set; }

        /// <summary>
        /// Hidden from the debugger so inspecting the node does not fire a storage lookup.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<NavigationItem> Children
        {
            get
            {
                // Not cached on this object: every enumeration goes back to the storage.
                return NavigationItemStorage.GetChildren(this, null);
            }
        }

        public bool ShowInTree { get; set; }
        public SubMenuBehavior SubMenuBehavior { get; set; }
        public string SubMenuGroupName { get; set; }
        public bool ShowInMenus { get; set; }
        public bool HasChildren { get; set; }
        /// <summary>
        /// It's a name of folder - initial, root, default... or whatever you want!
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// It's a navigation item name.
        /// </summary>
        public string CustomLabel { get; set; }
        public string Alias
        {
            get
            {
                // Example: with no alias, CustomLabel null and Label "Root", Alias returns "Root".
                return this.@alias ?? CustomLabel ?? Label;
            }
            set
            {
                // Compares only the backing field, so setting Alias to "Root" in the example above
                // still raises a change although the getter already returned "Root".
                if (this.@alias != value)
                {
                    this.@alias = value;
                    OnPropertyChanged        ("Alias"           );
                }
            }
        }

        public bool IsWellKnownNode { get; set; }

        public bool IsFavorite { get; internal set; }

        private bool isPinned;
        public bool IsPinned
        {
            get
            {
                return isPinned;
            }
            internal set
            {
                if (isPinned != value)
                {
                    isPinned = value;
                    OnPropertyChanged("IsPinned");
                }
            }
        }
        internal bool IsInitialized { get; set; }
        internal Func<NavigationItem, IEnumerable<NavigationItem>> Loader
        {
            get { return this.loader; }
        }
        internal int Index { get; set; }
        internal bool CustomNavigation { get; set; }
        /// <summary>
        /// Keeps the children in the order they are loaded in (recent and favorite folders).
        /// </summary>
        public bool DoNotSortChildren { get; set; }
        #endregion
     
        #region Methods
        
        /// <summary>
        /// Matches on FolderId alone, so two nodes with different labels for the same folder count
        /// as the same entity.
        /// </summary>
        public bool IsSameEntity(NavigationItem item)
        {
            if (item == null) return false;
            return this.FolderId == item.FolderId;
        }

        /// <summary>
        /// Stricter than IsSameEntity: Label must match too; both comparisons are ordinal, and two
        /// null values compare equal.
        /// </summary>
        public bool IsSame(NavigationItem item)
        {
            if (item == null) return false;
            return (this.Label == item.Label && string.Equals(this.FolderId, item.FolderId));
        }

        public BaseActionType[] GetActions()
        {
            if (IsEntity)
                return NavigationItemStorage.GetActions(this).ToArray();
            else
                return new BaseActionType[0];
        }

        public ActionHeader[] GetActionHeaders()
        {
            if (IsEntity)
                return NavigationItemStorage.GetActionHeaders(this).ToArray();
            else
                return new ActionHeader[0];
        }
        
        public void Refresh()
        {
            if (IsEntity)
            {
                NavigationItemStorage.RefreshNavigationItem(this);
            }
        }
        #endregion

        /// <summary>
        /// True only when EntityId is non-empty, that is for nodes built from folder data; gates
        /// GetActions, GetActionHeaders and Refresh.
        /// </summary>
        public bool IsEntity { get { return !string.IsNullOrEmpty(EntityId); } }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Off the UI thread the call re-enters itself through the dispatcher and returns, so
            // handlers run only on the UI thread.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(OnPropertyChanged, propertyName);
                return;
            }
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}

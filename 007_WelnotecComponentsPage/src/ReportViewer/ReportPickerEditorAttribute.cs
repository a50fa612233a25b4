/*
 * Attaches the generic ElementRegistrationPicker to a property and, through GetEditorData, hands
 * it a settings dictionary keyed by the constants declared here. The public constructors chain to
 * one private constructor that stores the root as a folder id or a system folder and decides
 * whether the shared folder is shown. GetEditorData always limits choices to reports and lets a
 * ReportViewerPart target's default folder replace the root id.
 */
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Editors.Pickers;
using System;
using System.Collections.Generic;

namespace Welnotec.Components.Page.ReportViewer
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReportPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public const string ELEMENT_TYPES_KEY = "ElementTypes";
        public const string SYSTEM_FOLDER_KEY = "RootFolder";
        public const string ROOT_FOLDER_ID_KEY = "RootFolderId";
        public const string SHOW_SHARED_FOLDER = "ShowShared";
        public const string SHOW_ALL_FOLDER = "ShowAll";

        public SystemFolder? RootFolder { get; private set; }
        public string RootFolderId { get; private set; }

        public ReportPickerEditorAttribute(SystemFolder rootFolder)
            : this(null, rootFolder)
        {
        }

        public ReportPickerEditorAttribute(string rootFolderId)
            : this(rootFolderId, null)
        {
        }

        public ReportPickerEditorAttribute()
            : this(null, null)
        {
        }

        private ReportPickerEditorAttribute(string rootFolderId, SystemFolder? rootFolder)
            : this(typeof(Welnotec.Editors.ElementRegistrationPicker).AssemblyQualifiedName, rootFolderId, rootFolder)
        {
        }


        private ReportPickerEditorAttribute(string className, string rootFolderId, SystemFolder? rootFolder)
            : base(className)
        {
            this.RootFolderId = rootFolderId;
            this.RootFolder = rootFolder;
            // The shared folder is shown unless the root is the CrossTenantAsset system folder, so
            // it is also shown when no system folder is given; the public setter can change this
            // afterwards.
            this.ShowSharedFolder = !this.RootFolder.HasValue || this.RootFolder.Value != SystemFolder.CrossTenantAsset;
        }

        public bool ShowSharedFolder { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[ELEMENT_TYPES_KEY] = new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType[] { DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.Report };
            var id = RootFolderId;
            // A non-blank DefaultFolderID on a ReportViewerPart target takes precedence over the
            // attribute's RootFolderId.
            if (target is ReportViewerPart)
            {
                var part = (ReportViewerPart)target;
                if (!string.IsNullOrWhiteSpace(part.DefaultFolderID))
                    id = part.DefaultFolderID;
            }
            // Only one root key is written. For example, RootFolder set to CrossTenantAsset, no
            // id, and a target without a default folder writes SYSTEM_FOLDER_KEY. If there is
            // neither a usable id nor a RootFolder, ROOT_FOLDER_ID_KEY is written with the null or
            // blank id.
            if (!string.IsNullOrWhiteSpace(id) || !this.RootFolder.HasValue)
                data[ROOT_FOLDER_ID_KEY] = id;
            else
                data[SYSTEM_FOLDER_KEY] = this.RootFolder.Value;

            data[SHOW_SHARED_FOLDER] = this.ShowSharedFolder;

            return data;
        }
    }
}

/*
 * An attribute for a property that makes the editor framework use ChartSourcePickerEditor, and
 * hands that editor the configured root folder, given either as a SystemFolder value or as a
 * folder ID string. Every constructor chains to the parameterless one, so the editor type name
 * always reaches the base. GetEditorData always returns both keys, with null for whichever root
 * form was not set.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI;
using Welnotec.Editors.Pickers;
using Welnotec.Editors;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components.Page.Charts
{
    /// <summary>
    /// Picker for report data sources.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ChartSourcePickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// The assembly-qualified name lets the base attribute resolve the editor type from its
        /// name.
        /// </summary>
        private static readonly string EDITOR_TYPE_NAME = typeof(ChartSourcePickerEditor).AssemblyQualifiedName;

        /// <summary>
        /// These keys are shared with the editor, which reads its root folder back from the
        /// dictionary under these names.
        /// </summary>
        public const string ROOT_SYSTEM_FOLDER_KEY = "SystemRootFolder";
        public const string ROOT_FOLDER_ID_KEY = "RootFolderId";

        private SystemFolder? systemFolder = null;
        private string rootFolderId = null;

        public ChartSourcePickerEditorAttribute(SystemFolder rootFolder)
            : this()
        {
            this.systemFolder = rootFolder;
        }

        public ChartSourcePickerEditorAttribute(string rootFolderId)
            : this()
        {
            this.rootFolderId = rootFolderId;
        }

        public ChartSourcePickerEditorAttribute()
            : base(EDITOR_TYPE_NAME) { }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            // Both entries are written on every call, even when null, so the editor can test
            // either key.
            data[ROOT_SYSTEM_FOLDER_KEY] = systemFolder;
            data[ROOT_FOLDER_ID_KEY] = rootFolderId;

            return data;
        }
    }
}

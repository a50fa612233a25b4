/*
 * Supplies a property editor for picking a report registration, limited to reports that also pass
 * HasMatrixFilter. The attribute names ReportWithMatrixPicker by its assembly-qualified name,
 * always asks for the Report element type, and can set a root as a system folder or a folder id.
 * When the picker builds its tree, CreatePickerModel makes the nested model, and that model's
 * GetElementFilter merges the base filter with HasMatrixFilter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.Matrix;
using DecisionsFramework.ServiceLayer.Services.Matrix.Types;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Editors.Pickers;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer;
using Welnotec.Editors;
using Welnotec.Controls;

namespace Welnotec.Components.Page.Matrix
{
	public sealed class ReportWithMatrixPicker : ElementRegistrationPickerEditor
	{
        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            base.Initialize(provider, context);
        }
        /// <summary>
        /// The filter argument is not passed on here; the model builds its own filter in
        /// GetElementFilter, so the matrix restriction is applied there.
        /// </summary>
        protected override IPickerTreeModel CreatePickerModel(DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType[] types, BaseElementRegistrationFilter filter, string currentFolderId, string rootFolderId)
        {
            return new ReportWithMatrixPickerModel(types, currentFolderId, rootFolderId);
        }
        public sealed class ReportWithMatrixPickerModel : ElementRegistrationPickerModel
        {
            /// <summary>
            /// The base constructor takes the root folder id before the current folder id, the
            /// reverse of this constructor's order, and gets null as its fourth argument.
            /// </summary>
            public ReportWithMatrixPickerModel(DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType[] types, string currentFolderId, string rootFolderId)
                : base(rootFolderId, currentFolderId, types, null)
            {
            }
            protected override BaseElementRegistrationFilter GetElementFilter()
            {
                // The filters are combined rather than replaced, so the base type and folder
                // limits still apply alongside HasMatrixFilter.
                return CombineFilter(base.GetElementFilter(), new HasMatrixFilter());
            }
        }
    }
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReportWithMatrixPickerEditorAttribute : ElementRegistrationPickerEditorAttribute
    {
        /// <summary>
        /// Each constructor fills at most one root option: a system folder here, a folder id in the
        /// next, and neither in the parameterless one.
        /// </summary>
        public ReportWithMatrixPickerEditorAttribute(SystemFolder rootFolder) : base(typeof(ReportWithMatrixPicker).AssemblyQualifiedName, null, rootFolder, new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType[] { DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.Report }) { }
        public ReportWithMatrixPickerEditorAttribute(string rootFolderId) : base(typeof(ReportWithMatrixPicker).AssemblyQualifiedName, rootFolderId, null, new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType[] { DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.Report }) { }
        public ReportWithMatrixPickerEditorAttribute() : base(typeof(ReportWithMatrixPicker).AssemblyQualifiedName, null, null, new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType[] { DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.Report }) { }
    }
}

using System;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Editors.Attributes;

namespace Welnotec.Components.Page.Matrix
{
    /// <summary>
    /// Marks a property to pick a report that has a matrix: the element registration picker gets the
    /// Report element type intersected with HasMatrixFilter. (Built in place of the copy in
    /// ReportWithMatrixPicker.cs, which is written against another version of the picker base classes.)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReportWithMatrixPickerEditorAttribute : ElementRegistrationPickerEditor
    {
        public ReportWithMatrixPickerEditorAttribute() : base(new HasMatrixFilter(), ElementType.Report) { }
    }
}

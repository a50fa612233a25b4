using System.Windows.Controls;
using DecisionsFramework.Design.Page.Layouts;
using System.Windows;

namespace NorbeTix.UI.Export
{
	/// <summary>
	/// Interface to export silverlight to an html document
	/// </summary>
	public interface IPrintExport
	{
    /// <summary>
    /// Exports the element using the context
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    ExportElement Export(PrintExportContext context);
	}
}

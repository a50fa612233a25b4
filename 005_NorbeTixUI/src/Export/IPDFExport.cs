using DecisionsFramework.Design.Page;

namespace NorbeTix.UI.Export
{
  /// <summary>
  /// Represents an element that can change PDF export settings
  /// </summary>
  public interface IPDFExport
  {
    /// <summary>
    /// Gets the settings
    /// </summary>
    /// <returns></returns>
    PDFSettings GetSettings();
  }
}

using System.Windows.Controls;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Workers;

namespace NorbeTix.UI.Contexts
{
  /// <summary>
  /// Provides access to portal functionality
  /// </summary>
  public interface ISilverContext : IAdornerLayerProvider
  {
    /// <summary>
    /// Initializes the context. Will be called before any UI is accessed and is required before calling any other methods on the context
    /// </summary>
    void Initialize(IBackgroundWorker worker);

    /// <summary>
    /// Gets the panel that can be used as a root panel for the silverlight component
    /// </summary>
    Panel RootPanel { get; }

    /// <summary>
    /// Gets whether or not the component is in designer mode
    /// </summary>
    bool IsDesigner { get; }

    /// <summary>
    /// Gets designer-settable information about the designer
    /// </summary>
    DesignerInformation DesignerInformation { get; }
  }
}

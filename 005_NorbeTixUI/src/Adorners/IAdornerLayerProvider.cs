using System.Windows;

namespace NorbeTix.UI.Adorners
{
  /// <summary>
  /// Provides access to adorner layers
  /// </summary>
  public interface IAdornerLayerProvider
  {
    /// <summary>
    /// Creates a new adorner layer
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="id"></param>
    /// <returns></returns>
    T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new();

    /// <summary>
    /// Gets an adorner layer by id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    IAdornerLayer GetAdornerLayer(string id);
  }
}

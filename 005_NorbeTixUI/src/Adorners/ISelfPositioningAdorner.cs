using System.Linq;
using System.Windows;

namespace NorbeTix.UI.Adorners
{
  /// <summary>
  /// Allows an adorner to position itself dynamically rather than just having an offset from the target
  /// </summary>
  public interface ISelfPositioningAdorner
  {
    /// <summary>
    /// Gets called when the target moves or is given an updatePosition call. The panel is the AdornerLayerPanel
    /// that is hosting the adorner. The function returns whether or not the adorner is visible or not. If false,
    /// the adorner will be hidden.
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    bool Position(UIElement panel, UIElement target);
  }
}

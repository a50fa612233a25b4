using System.Linq;
using System.Windows;

namespace NorbeTix.UI.Adorners
{
  /// <summary>
  /// An adorner layer provides a feature to displaying controls that aren't exactly bound to layout (like tooltips)
  /// </summary>
  public interface IAdornerLayer
  {
    /// <summary>
    /// Adds an adorner to the layer with reference to the target (which does not have to be part of the adorner layer)
    /// </summary>
    /// <param name="target"></param>
    /// <param name="adorner"></param>
    /// <param name="positionX"></param>
    /// <param name="positionY"></param>
    void AddAdorner(UIElement target, UIElement adorner, double positionX, double positionY);

    /// <summary>
    /// Updates the position of the adorner so that it matches the movement of the target
    /// </summary>
    /// <param name="adorner"></param>
    /// <param name="positionX"></param>
    /// <param name="positionY"></param>
    void UpdateAdorner(UIElement adorner, double positionX, double positionY);

    /// <summary>
    /// Ensures that the adorner is added to the layer, adding it if it isn't and positioning it as well
    /// </summary>
    /// <param name="target"></param>
    /// <param name="adorner"></param>
    /// <param name="positionX"></param>
    /// <param name="positionY"></param>
    void EnsureAdorner(UIElement target, UIElement adorner, double positionX, double positionY);

    /// <summary>
    /// Sets the offset of the adorner from the anchor point
    /// </summary>
    /// <param name="adorner"></param>
    /// <param name="offsetX"></param>
    /// <param name="offsetY"></param>
    /// <param name="offsetHeight"></param>
    /// <param name="offsetWidth"></param>
    void SetAdornerOffsets(UIElement adorner, double offsetX, double offsetY, double offsetWidth, double offsetHeight);

    /// <summary>
    /// Removes all adorners from the layer
    /// </summary>
    void RemoveAllAdorners();

    /// <summary>
    /// Removes the adorner from the layer
    /// </summary>
    /// <param name="adorner"></param>
    void RemoveAdorner(UIElement adorner);

    /// <summary>
    /// Removes all adorners that have the given target from the layer
    /// </summary>
    /// <param name="target"></param>
    void RemoveAdorners(UIElement target);
  }
}

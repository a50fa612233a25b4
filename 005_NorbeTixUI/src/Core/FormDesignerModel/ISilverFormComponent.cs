using System;
using System.ComponentModel;

namespace NorbeTix.UI.Core.FormDesignerModel
{
  /// <summary>
  /// Represents a component on a form
  /// </summary>
  public interface ISilverFormComponent : INotifyPropertyChanged
  {
    /// <summary>
    /// Gets the id of the form component
    /// </summary>
    Guid ComponentId { get; }

    /// <summary>
    /// The name of the component. This is bindable to the property editor.
    /// </summary>
    string ComponentName { get; set; }

    /// <summary>
    /// The surface of the component
    /// </summary>
    ISilverFormSurface Surface { get; set; }

    /// <summary>
    /// The container of the component. Null if the component is the root container
    /// </summary>
    ISilverFormContainer Container { get; set; }

    /// <summary>
    /// Initializes the component
    /// </summary>
    void Initialize();

    /// <summary>
    /// Gets the current state of the environment that the component is currently in
    /// </summary>
    SilverEnvironmentState EnvironmentState { get; }

    /// <summary>
    /// Gets any information about this particular component
    /// </summary>
    /// <returns></returns>
    string GetInformation();

	/// <summary>
	/// Requested size limits. SetSize applies a width and height together.
	/// </summary>
	double RequestedMinHeight { get; set; }
	double RequestedMinWidth { get; set; }
	double RequestedMaxHeight { get; set; }
	double RequestedMaxWidth { get; set; }
	double RequestedWidth { get; set; }
	double RequestedHeight { get; set; }
	void SetSize(double width, double height);
  }
}

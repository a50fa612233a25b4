/*
 * A binding converter that turns a bool into a point: true gives (12, 12), and false gives a point
 * 12 in from the right edge of Element, or null when Element is not a FrameworkElement.
 * ConvertBack always returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NorbeTix.UI.XamlConverters
{
	public class TrueFalseCenterPropertyConverter : FrameworkElement, IValueConverter
	{
    public object Convert (object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
    {
      // The cast is unchecked, so a null or non-bool value throws here.
      bool val = (bool)value;
      if (val)
        return new Point(12, 12);

      FrameworkElement parentElement = Element as FrameworkElement;
      if (parentElement != null)
      {
        // we aren't doing any property binding, so just go straight for the actual width.
        double width = parentElement.ActualWidth;
        return new Point(width - 12, 12);
      }

      return null;
    }

    public object ConvertBack (object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
    {
      return null;
    }

    public object Element
    {
      get { return GetValue (ElementProperty); }
      set { SetValue (ElementProperty, value); }
    }

    /// <summary>
    /// A dependency property backing Element, with a default of null, so it can be set or bound in
    /// XAML.
    /// </summary>
    public static readonly DependencyProperty ElementProperty =
        DependencyProperty.Register (
            "Element",
            typeof (object),
            typeof (TrueFalseCenterPropertyConverter),
            new PropertyMetadata (null));
  }
}

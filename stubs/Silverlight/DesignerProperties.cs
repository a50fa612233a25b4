// Stands in for Silverlight's static System.ComponentModel.DesignerProperties.IsInDesignTool (true while a designer
// such as Visual Studio or Blend hosts the control). WPF keeps the same fact as the default value of its
// IsInDesignMode property, which a designer host sets; it stands here as a C# 14 static extension property, in
// System.Windows because callers name DesignerProperties fully without importing System.ComponentModel.
using System.ComponentModel;

namespace System.Windows
{
    public static class SilverlightDesignerProperties
    {
        extension(DesignerProperties)
        {
            public static bool IsInDesignTool
            {
                get { return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue; }
            }
        }
    }
}

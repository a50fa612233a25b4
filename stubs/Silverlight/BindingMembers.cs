// Stands in for Silverlight members of System.Windows.Data.Binding that WPF lacks: in Silverlight a data grid
// column's Binding property is a Binding (WPF: BindingBase), so callers read Path and Source and set Converter on
// it directly, and Binding has a copy constructor Binding(Binding). The members stand here as C# 14 extension
// members: Path, Source and Converter on BindingBase reach the Binding it is, and Binding.Copy(source) makes the
// copy the Silverlight constructor makes.
using System.Windows.Data;

namespace System.Windows.Data
{
    public static class SilverlightBindingMembers
    {
        extension(BindingBase binding)
        {
            public PropertyPath Path
            {
                get { return ((Binding)binding).Path; }
                set { ((Binding)binding).Path = value; }
            }

            public object Source
            {
                get { return ((Binding)binding).Source; }
            }

            public IValueConverter Converter
            {
                get { return ((Binding)binding).Converter; }
                set { ((Binding)binding).Converter = value; }
            }
        }

        extension(Binding)
        {
            /// <summary>A new binding with the settings of source (Silverlight's Binding(Binding) constructor).</summary>
            public static Binding Copy(BindingBase source)
            {
                var from = (Binding)source;
                var copy = new Binding
                {
                    Path = from.Path,
                    Mode = from.Mode,
                    Converter = from.Converter,
                    ConverterParameter = from.ConverterParameter,
                    ConverterCulture = from.ConverterCulture,
                    StringFormat = from.StringFormat,
                    FallbackValue = from.FallbackValue,
                    TargetNullValue = from.TargetNullValue,
                    UpdateSourceTrigger = from.UpdateSourceTrigger,
                    NotifyOnValidationError = from.NotifyOnValidationError,
                    ValidatesOnDataErrors = from.ValidatesOnDataErrors,
                    ValidatesOnExceptions = from.ValidatesOnExceptions
                };
                // A binding takes only one of Source, ElementName and RelativeSource.
                if (from.Source != null)
                    copy.Source = from.Source;
                else if (from.ElementName != null)
                    copy.ElementName = from.ElementName;
                else if (from.RelativeSource != null)
                    copy.RelativeSource = from.RelativeSource;
                return copy;
            }
        }
    }
}

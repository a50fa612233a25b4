// Stands in for Silverlight's Key.Unknown: Silverlight reports the keys it has no name for as Key.Unknown,
// among them the period that number boxes test for; WPF names that key OemPeriod.
namespace System.Windows.Input
{
    public static class KeyUnknownExtensions
    {
        extension(Key)
        {
            public static Key Unknown
            {
                get { return Key.OemPeriod; }
            }
        }
    }
}

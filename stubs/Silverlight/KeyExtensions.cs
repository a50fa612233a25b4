// Stand-in for Silverlight's modifier members of System.Windows.Input.Key (Alt, Ctrl, Shift), which WPF splits into
// left and right keys: as C# 14 static extension members they name the left key of each pair.
namespace System.Windows.Input
{
    public static class SilverlightKeyExtensions
    {
        extension(Key)
        {
            public static Key Alt
            {
                get { return Key.LeftAlt; }
            }

            public static Key Ctrl
            {
                get { return Key.LeftCtrl; }
            }

            public static Key Shift
            {
                get { return Key.LeftShift; }
            }
        }
    }
}

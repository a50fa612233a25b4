/*
 * Enums for moving rows up or down and for placing rows above or below.
 */
using System.Windows;
using System.Windows.Controls;


namespace CSVModifier.HelperClass
{
    public enum RowDirection
    {
        Up = 1,
        Down = 2
    }

    public enum RowPosition
    {
        Above = 1,
        Below = 2
    }
}

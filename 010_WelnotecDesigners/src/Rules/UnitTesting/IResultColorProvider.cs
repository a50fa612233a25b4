/*
 * Provides a color for the expected result of a unit test.
 */
using System.Windows.Media;

namespace Welnotec.Designers.Rules.UnitTesting
{
    public interface IResultColorProvider
    {
        Color ExpectedResultColor { get; }
    }
}

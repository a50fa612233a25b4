/*
 * Unit test model that adds a named tab with its own control.
 */
using System.Windows.Controls;

namespace Welnotec.Designers.Rules.UnitTesting
{
    public interface IUnitTestModelWithCustomTab : IUnitTestModel
    {
        string TabName { get; }
        Control CreateControl ();
    }
}

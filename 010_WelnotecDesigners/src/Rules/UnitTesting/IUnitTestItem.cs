/*
 * Runnable unit test item that also states its expected result as text.
 */
using System.Windows;
using DecisionsFramework.Design.Flow.Service.Debugging;

namespace Welnotec.Designers.Rules.UnitTesting
{
    public interface IUnitTestItem : IRunnableItem
    {
        string ExpectedResult { get; }
    }
}

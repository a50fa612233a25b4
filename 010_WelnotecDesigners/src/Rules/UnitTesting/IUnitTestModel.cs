/*
 * Unit test model that lists test items, opens, runs, debugs, and deletes them, and announces
 * additions and changes through events.
 */
using System.Windows;
using DecisionsFramework.Design.Flow.Service.Debugging;

namespace Welnotec.Designers.Rules.UnitTesting
{
    public interface IUnitTestModel
    {
        IUnitTestItem[] GetTestItems();
        
        void Open(IRunnableItem item, FrameworkElement stickTo);
        
        /// <summary>
        /// Only Run returns a result; Open, Debug, and Delete return nothing.
        /// </summary>
        UnitTestResult Run(IRunnableItem item);
        
        void Debug(IRunnableItem item);
        
        void Delete(IRunnableItem item);

        event System.Action<IUnitTestItem> ItemAdded;

        event System.Action ItemsChanged;

        void Initialize();

        bool CanRunAll { get; }
    }
}

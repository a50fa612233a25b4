/*
 * Runnable unit test entry with a display name and its unit test model.
 */
namespace Welnotec.Designers.Rules.UnitTesting
{
    public interface IRunnableItem
    {
        string DisplayName { get; }

        IUnitTestModel Model { get; }
    }
}

/*
 * Display state of one unit test item, including while it runs.
 */
namespace Welnotec.Designers.Rules.UnitTesting.UI
{
    public enum ItemState
    {
        None,
        Success,
        Failure,
        Running,
    }
}

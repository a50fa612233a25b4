/*
 * Two states for running all unit tests: Run and Stop.
 */
namespace Welnotec.Designers.Rules.UnitTesting.UI
{
    public enum RunAllState
    {
        Run,
        Stop
    }
}

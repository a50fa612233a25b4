/*
 * Load state of input data: initial, loading, or loaded.
 */
namespace Welnotec.Designers.Flows
{
    internal enum InputDataState
    {
        Init,
        Loading,
        Loaded
    }
}

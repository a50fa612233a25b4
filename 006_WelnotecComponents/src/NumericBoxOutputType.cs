/*
 * Chooses the numeric output type; OutputAsInt is 1, OutputAsDecimal 2 implicitly.
 */
namespace Welnotec.Components
{
    public enum NumericBoxOutputType
    {
        OutputAsDouble = 0,

        OutputAsInt,
        
        OutputAsDecimal
    }
}

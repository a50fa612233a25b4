/*
 * Two output kinds numbered from 1, so 0 matches neither member.
 */
namespace Welnotec.Components
{
    public enum OutputType
    {
        FileData = 1,
        FileReference = 2
    }
}

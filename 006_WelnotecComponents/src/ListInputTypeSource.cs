/*
 * Names a list input's source; DataName is 1, Flow 2 implicitly.
 */
namespace Welnotec.Components
{
    public enum ListInputTypeSource
    {
        Static = 0,
        
        DataName,

        Flow
    }
    
}

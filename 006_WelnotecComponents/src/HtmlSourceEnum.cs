/*
 * Names the source of HTML content; Url is 0, the default.
 */
namespace Welnotec.Components
{
    public enum HtmlSourceEnum
    {
        Url = 0,
        
        Html = 1,
        
        Static = 2
    }
}

// Test data: a page part as CreateModule lists it in Components.xml, by its AutoRegisterSilverPart attribute.
using DecisionsFramework.Design;

namespace Acme.SL
{
    [AutoRegisterSilverPart("Greeting Part", "Acme")]
    public class GreetingPart
    {
    }
}

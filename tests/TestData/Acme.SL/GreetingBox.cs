// Test data: a form component as CreateModule lists it in Components.xml, by its AutoRegisterFormComponent attribute.
using DecisionsFramework.Design;

namespace Acme.SL
{
    [AutoRegisterFormComponent("Greeting Box", "Acme")]
    public class GreetingBox
    {
    }
}

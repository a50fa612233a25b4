// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a keyboard shortcut value
// (key name and modifier keys), as the shortcut property editor reads and writes it.
namespace DecisionsFramework.Design
{
    public class ShortcutInfo
    {
        public string KeyName { get; set; }
        public bool Alt { get; set; }
        public bool Control { get; set; }
        public bool Shift { get; set; }
    }
}

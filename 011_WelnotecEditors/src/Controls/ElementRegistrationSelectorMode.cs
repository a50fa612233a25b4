/*
 * Lists two selector modes, Search and Tree, as plain enum values.
 */
namespace Welnotec.Editors.Controls
{
    public enum ElementRegistrationSelectorMode
    {
        Search,
        Tree
    }
}

namespace Welnotec.Components.Page.Tiles
{
    /// <summary>
    /// How the tiles fill the part (the "Fill Mode" setting of TilesPart, stored with the page).
    /// The tiles part only keeps the setting in this version; it names no value of its own.
    /// </summary>
    public enum TilesFillMode
    {
    }
}

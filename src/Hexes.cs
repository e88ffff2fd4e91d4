/*
 * Holds a fixed set of tile descriptors as static fields, so any code can read them without an
 * instance. Each descriptor pairs a tile-set source id with atlas coordinates.
 */
using Godot;

public partial class Hexes : Node
{
    /// <summary>
    /// Because HexTile is a struct, assigning it copies it, so changing a copy's fields leaves the
    /// static field it came from unchanged.
    /// </summary>
    public struct HexTile
    {
        public int SourceId;
        public Vector2I AtlasCoords;

        public HexTile(int sourceId, Vector2I atlasCoords)
        {
            SourceId = sourceId;
            AtlasCoords = atlasCoords;
        }
    }

    /// <summary>
    /// Source ids run from 1 to 16 in field order, and atlas coordinates fill a grid five columns
    /// wide, row by row. For example, p2plus is id 5 at column 4 of row 0, and blocked starts row
    /// 1.
    /// </summary>
    public static HexTile selected = new HexTile(1, new Vector2I(0, 0));
    public static HexTile p1 = new HexTile(2, new Vector2I(1, 0));
    public static HexTile p1plus = new HexTile(3, new Vector2I(2, 0));
    public static HexTile p2 = new HexTile(4, new Vector2I(3, 0));
    public static HexTile p2plus = new HexTile(5, new Vector2I(4, 0));
    public static HexTile blocked = new HexTile(6, new Vector2I(0, 1));
    public static HexTile ocean1 = new HexTile(7, new Vector2I(1, 1));
    public static HexTile ocean2 = new HexTile(8, new Vector2I(2, 1));
    public static HexTile knight = new HexTile(9, new Vector2I(3, 1));
    public static HexTile farmer = new HexTile(10, new Vector2I(4, 1));
    public static HexTile unclaimed = new HexTile(11, new Vector2I(0, 2));
    public static HexTile black = new HexTile(12, new Vector2I(1, 2));
    public static HexTile priest = new HexTile(13, new Vector2I(2, 2));
    public static HexTile shrine = new HexTile(14, new Vector2I(3, 2));
    public static HexTile castle = new HexTile(15, new Vector2I(4, 2));
    public static HexTile gray = new HexTile(16, new Vector2I(0, 3));
}

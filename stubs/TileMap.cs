// Stand-in for the Godot engine: a TileMap's cells by layer, on 64-pixel cells, with the hex
// neighbours of Godot's default stacked layout (odd rows shifted right).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
	public class TileMap : Node2D
	{
		private readonly Dictionary<(int, Vector2I), (int SourceId, Vector2I AtlasCoords)> cells = new Dictionary<(int, Vector2I), (int, Vector2I)>();

		public void SetCell(int layer, Vector2I coords, int sourceId = -1, Vector2I? atlasCoords = null, int alternativeTile = 0)
		{
			if (sourceId == -1)
			{
				cells.Remove((layer, coords));
			}
			else
			{
				cells[(layer, coords)] = (sourceId, atlasCoords ?? new Vector2I(-1, -1));
			}
		}

		public int GetCellSourceId(int layer, Vector2I coords, bool useProxies = false) =>
			cells.TryGetValue((layer, coords), out var cell) ? cell.SourceId : -1;

		public Vector2I GetCellAtlasCoords(int layer, Vector2I coords, bool useProxies = false) =>
			cells.TryGetValue((layer, coords), out var cell) ? cell.AtlasCoords : new Vector2I(-1, -1);

		public Collections.Array<Vector2I> GetUsedCells(int layer) =>
			new Collections.Array<Vector2I>(cells.Keys.Where(key => key.Item1 == layer).Select(key => key.Item2));

		public Vector2I LocalToMap(Vector2 localPosition) =>
			new Vector2I((int)MathF.Floor(localPosition.X / 64), (int)MathF.Floor(localPosition.Y / 64));

		public Collections.Array<Vector2I> GetSurroundingCells(Vector2I coords)
		{
			// The rows above and below reach one cell left on even rows and one cell right on odd.
			int left = coords.X - 1 + (coords.Y & 1);
			return new Collections.Array<Vector2I>
			{
				new Vector2I(coords.X + 1, coords.Y), new Vector2I(coords.X - 1, coords.Y),
				new Vector2I(left, coords.Y - 1), new Vector2I(left + 1, coords.Y - 1),
				new Vector2I(left, coords.Y + 1), new Vector2I(left + 1, coords.Y + 1),
			};
		}
	}
}

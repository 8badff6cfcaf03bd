/*
 * Exposes a level's map to the grid pathfinder: a cell is walkable unless the map data places a
 * box or a wall there.
 */
using XPathfinding;
using UnityEngine;

/// <summary>
/// 地图区域寻路 
/// </summary>
public class StageMap : BaseGridMap
{
    private MapData _data;

    public StageMap(MapData data) : base(data.GetWidth(), data.GetHeight())
    {
        _data = data;
    }

    public override bool CanWalk(Vector2Int position)
    {
        var objectType = _data.GetObjectTypeAt(position.x, position.y);
        if (objectType == ObjectType.Box || objectType == ObjectType.Wall)
        {
            return false;
        }

        return true;
    }
}

/*
 * Builds and animates the on-screen grid of a box-pushing stage from MapData. Initilize releases
 * the previous pieces, places pooled boxes, walls, the man, destination markers and stone ground
 * at 100-unit tile centres, and sizes the background, frame and mask to the grid. Moves update
 * MapData first and then animate: MoveManTo walks an A* path over a lazily built StageMap,
 * TryMoveBox pushes one box one tile, and BackManTo and BackBoxTo snap pieces back for undo. The
 * step counter raises onStepUpdate on each change. Boxes are tracked in a dictionary keyed by
 * tile, which has to stay in step with MapData.
 */
using System.Collections.Generic;
using System;
using System.Text;
using MS.CommonUtils;
using UnityEngine;
using XPathfinding;

public class StageRenderer : MonoBehaviour
{
    /// <summary>
    /// One neighbour check for wall encoding. dir is the offset to the neighbour and idx the slot
    /// it fills in the 8-character code. overrides names the corner slots forced to 0 when this
    /// edge neighbour is not a wall.
    /// </summary>
    public class WallEncodeConfig
    {
        public Vector2Int dir;
        public int idx;

        public int[] overrides;
    }

    private static WallEncodeConfig[] _wallEncodingConfigs;

    static StageRenderer()
    {
        // Slots follow the 3x3 neighbourhood row by row, skipping the centre: 0..2 are at y-1, 3
        // and 4 at x-1 and x+1, and 5..7 at y+1. The y-1 and y+1 edges come before their corners,
        // so a missing edge can pre-fill those corners and skip their checks.
        _wallEncodingConfigs = new WallEncodeConfig[8]
        {
            new WallEncodeConfig()
            {
                dir = new Vector2Int(0, -1),
                idx = 1,
                overrides = new int[2] { 0, 2 }
            },
            new WallEncodeConfig()
            {
                dir = new Vector2Int(-1, -1),
                idx = 0,
            },
            new WallEncodeConfig()
            {
                dir = new Vector2Int(1, -1),
                idx = 2
            },

            new WallEncodeConfig()
            {
                dir = new Vector2Int(0, 1),
                idx = 6,
                overrides = new int[2] { 5, 7 }
            },
            new WallEncodeConfig()
            {
                dir = new Vector2Int(-1, 1),
                idx = 5,
            },
            new WallEncodeConfig()
            {
                dir = new Vector2Int(1, 1),
                idx = 7
            },

            new WallEncodeConfig()
            {
                dir = new Vector2Int(-1, 0),
                idx = 3,
                overrides = new int[2] { 0, 5 },
            },
            new WallEncodeConfig()
            {
                dir = new Vector2Int(1, 0),
                idx = 4,
                overrides = new int[2] { 2, 7 }
            },
        };
    }

    public Transform objectNode;
    public Transform groundNode;
    public Transform pointsNode;
    public Transform footMarkNode;
    public SpriteRenderer background;
    public SpriteRenderer frame;
    public SpriteRenderer maskBlack;

    /// <summary>
    /// Live boxes keyed by their current tile; UpdateBoxTile re-keys an entry whenever a box moves.
    /// </summary>
    private Dictionary<Vector2Int, Box> _boxes = new Dictionary<Vector2Int, Box>();
    private Man _man;
    private int _step;

    private FootMarkGenerator _foorMarkGenerator;

    /// <summary>
    /// Created on first access. Initilize reaches it through OnRelease, so the backing field is set
    /// after the first Initilize.
    /// </summary>
    public FootMarkGenerator footMarkGenerator
    {
        get
        {
            if(_foorMarkGenerator == null)
            {
                _foorMarkGenerator = new FootMarkGenerator(footMarkNode.gameObject);
            }
            return _foorMarkGenerator;
        }
    }

    private MapData _mapData;
    private Vector2Int _gridSize;

    private List<SpriteRenderer> _grounds = new List<SpriteRenderer>();
    private List<SpriteRenderer> _destPoints = new List<SpriteRenderer>();
    private List<Wall> _walls = new List<Wall>();

    /// <summary>
    /// Characters of the wall code: 1 for a wall neighbour, 0 otherwise.
    /// </summary>
    private const string ZERO = "0";
    private const string ONE = "1";

    public Vector2 GetTilePosition(Vector2Int tileIndex)
    {
        // Tile centres on a 100-unit grid with y growing downward; for example, tile (2,3) maps to
        // (250,-350).
        return new Vector2(50 + tileIndex.x * 100, -50 + tileIndex.y * -100);
    }

    /// <summary>
    /// Returns every pooled piece to ResManager and empties the collections, so Initilize can
    /// rebuild without keeping old pieces. The man is set to null so a second call skips him.
    /// </summary>
    public void OnRelease()
    {
        foreach (var pair in _boxes)
        {
            pair.Value.OnRelease();
            ResManager.ReleaseBox(pair.Value);
        }
        _boxes.Clear();

        foreach (var ground in _grounds)
        {
            ResManager.ReleaseGround(ground);
        }
        _grounds.Clear();

        foreach (var wall in _walls)
        {
            ResManager.ReleaseWall(wall);
        }
        _walls.Clear();

        foreach (var dest in _destPoints)
        {
            ResManager.ReleaseDestPoint(dest);
        }
        _destPoints.Clear();

        if (_man != null)
        {
            _man.OnRelease();
            ResManager.ReleaseMan(_man);
            _man = null;
        }

        footMarkGenerator.ReleaseAll();
    }

    public MapData mapData
    {
        get
        {
            return _mapData;
        }
    }

    public void Initilize(MapData mapData)
    {
        // Clearing first lets Initilize be called again for a new map.
        OnRelease();

        // The A* graph was built from the previous map, so both caches are dropped and rebuilt
        // lazily for the new one.
        _aStar = null;
        _aStarMap = null;

        _mapData = mapData;
        // Assigning through the property also notifies onStepUpdate listeners of the reset.
        step = 0;

        var width = mapData.GetWidth();
        var height = mapData.GetHeight();
        for (var x = 0; x < width; x++)
        {
            for (var y = 0; y < height; y++)
            {
                var tile = new Vector2Int(x, y);
                var obj = mapData.GetObjectTypeAt(x, y);
                if (obj == ObjectType.Box)
                {
                    var box = ResManager.RequestBox();
                    box.transform.SetParent(objectNode, false);
                    box.transform.localPosition = GetTilePosition(tile);
                    box.SetIsOnDest(mapData.IsDest(x, y));
                    _boxes.Add(tile, box);
                }
                else if (obj == ObjectType.Wall)
                {
                    var wall = ResManager.RequestWall();
                    wall.transform.SetParent(objectNode, false);
                    wall.transform.localPosition = GetTilePosition(tile);

                    var name = _GetWallAroundEncoding(mapData, x, y);

                    wall.SetEncodingName(name);

                    _walls.Add(wall);
                }
                else if (obj == ObjectType.Man)
                {
                    _man = ResManager.RequestMan();
                    _man.transform.SetParent(objectNode, false);
                    _man.transform.localPosition = GetTilePosition(tile);
                    _man.SetModel(AppData.currentCharacterName);
                    _man.Play("down");
                }

                // Destination markers and stone ground do not depend on the object type, so a box
                // or the man on a destination tile still gets its marker.
                if (mapData.IsDest(x, y))
                {
                    var dest = ResManager.RequestDestPoint();
                    dest.transform.SetParent(pointsNode, false);
                    dest.transform.localPosition = GetTilePosition(tile); ;
                    _destPoints.Add(dest);
                }

                if (mapData.GetGroundType(x, y) == GroudType.Stone)
                {
                    var ground = ResManager.RequestGround();
                    ground.transform.SetParent(groundNode, false);
                    ground.transform.localPosition = GetTilePosition(tile);
                    _grounds.Add(ground);
                }

            }
        }

        // Setting gridSize resizes the background, frame and mask. localPos is the grid centre;
        // for example, 5x4 tiles give (250,-200).
        gridSize = new Vector2Int(width, height);
        var localPos = new Vector2(100 * width / 2f, -100 * height / 2f);
        background.transform.localPosition = localPos;
        frame.transform.localPosition = new Vector3(localPos.x, localPos.y, -2f);
        maskBlack.transform.localPosition = new Vector3(localPos.x, localPos.y, -1.1f);
        maskBlack.gameObject.SetActive(false);
    }

    public bool maskVisible
    {
        set
        {
            maskBlack.gameObject.SetActive(value);
        }
    }

    public Vector2Int gridSize
    {
        get
        {
            return _gridSize;
        }
        set
        {
            _gridSize = value;
            // The background covers the grid plus 100 units on each side, and the frame is a
            // further 100 wider and 150 taller. For 5x4 tiles the background is 700x600, the frame
            // 800x750, and the mask is scaled to 700x600.
            background.size = new Vector2(100 * value.x + 200, 100 * value.y + 200);
            frame.size = new Vector2(100 * value.x + 200, 100 * value.y + 200) + new Vector2(100, 150);
            maskBlack.transform.localScale = new Vector3(100 * value.x + 200,
                100 * value.y + 200, 1);
        }
    }

    public Vector2 size
    {
        get
        {
            return background.size;
        }
    }

    public Vector2 leftTop
    {
        get
        {
            // (-100,100) is the background's top-left corner, one 100-unit margin outside tile
            // (0,0).
            return transform.localToWorldMatrix.MultiplyPoint3x4(new Vector2(-1, 1) * 100);
        }
    }

    public Vector2 center
    {
        get
        {
            // Grid centre in local space, the same point where Initilize places the background.
            var center = Vector2.Scale(gridSize, new Vector2(50.0f, -50.0f));
            return transform.localToWorldMatrix.MultiplyPoint3x4(center);
        }
    }

    public Vector2 rightBottom
    {
        get
        {
            // The top-left corner plus the background size with y flipped; a 700x600 background
            // gives (600,-500).
            var tmp = new Vector2(-1, 1) * 100 + Vector2.Scale(new Vector2(1, -1), size);
            return transform.localToWorldMatrix.MultiplyPoint3x4(tmp);
        }
    }

    /// <summary>
    /// Builds an 8-character code of which neighbours are walls, in slot order 0..7. A corner is
    /// checked only if no earlier config filled it, so a non-wall edge above or below forces its
    /// two corners to 0 without checking them. The left and right edges come last and overwrite
    /// their corners with 0. For example, walls only to the left and right give "00011000".
    /// </summary>
    private string _GetWallAroundEncoding(MapData map, int x, int y)
    {
        var chars = new string[8];
        for (int i = 0; i < _wallEncodingConfigs.Length; ++i)
        {
            var config = _wallEncodingConfigs[i];
            if (chars[config.idx] == null)
            {
                var x1 = x + config.dir.x;
                var y1 = y + config.dir.y;
                var type = map.GetObjectTypeAt(x1, y1);
                if (type == ObjectType.Wall)
                {
                    chars[config.idx] = ONE;
                }
                else
                {
                    chars[config.idx] = ZERO;
                    if (config.overrides != null)
                    {
                        chars[config.overrides[0]] = ZERO;
                        chars[config.overrides[1]] = ZERO;
                    }
                }
            }
        }

        var sb = new StringBuilder();
        foreach (var ch in chars)
        {
            sb.Append(ch);
        }
        return sb.ToString();
    }

    public Vector2Int? PickTileIndex(Vector2 worldPosition)
    {
        var localPos = transform.worldToLocalMatrix.MultiplyPoint3x4(worldPosition);
        // Tile y grows downward, so the local y is negated before flooring; local (250,-350)
        // becomes tile (2,3).
        localPos.y = -localPos.y;
        var x = Mathf.FloorToInt(localPos.x / 100.0f);
        var y = Mathf.FloorToInt(localPos.y / 100.0f);

        // Points outside the grid, including the margin around it, give null.
        if (x < 0 || x > gridSize.x - 1 || y < 0 || y > gridSize.y - 1)
        {
            return null;
        }

        return new Vector2Int(x, y);
    }

    /// <summary>
    /// Every assignment, even of the same value, raises onStepUpdate.
    /// </summary>
    public int step
    {
        get
        {
            return _step;
        }
        set
        {
            _step = value;
            onStepUpdate?.Invoke(value);
        }
    }

    public event System.Action<int> onStepUpdate;

    private List<Vector2> TileListToPosition(List<Vector2Int> tileList)
    {
        // The returned list comes from ListPool, and callers release it.
        var result = ListPool<Vector2>.Request();
        foreach (var tile in tileList)
        {
            result.Add(GetTilePosition(tile));
        }
        return result;
    }

    /// <summary>
    /// Walks the man along tilePath, whose first entry is his current tile. MapData is set to the
    /// final tile at once, before the animation runs, so later logic sees the destination straight
    /// away.
    /// </summary>
    private void MoveMan(List<Vector2Int> tilePath, Action onArrived = null)
    {
        // An empty path completes at once.
        if (tilePath.Count == 0)
        {
            onArrived?.Invoke();
            return;
        }
        // If an earlier walk is interrupted, its remaining steps are counted as taken, so the step
        // total matches the man's MapData position.
        if (_man.isMoving)
        {
            step += _man.restStep;
        }
        var toPosition = tilePath[tilePath.Count - 1];
        _mapData.UpdateManPosition(toPosition.x, toPosition.y);

        var path = TileListToPosition(tilePath);
        // Each tile reached adds one step and removes one footprint; MoveManTo creates one
        // footprint per tile after the start.
        _man.MoveByPath(path, onArrived, (stepIndex)=> {
            step += 1;
            footMarkGenerator.Pop();
        });
        ListPool<Vector2>.Release(path);
    }

    public Box PickBox(Vector2Int tile)
    {
        if (_boxes.ContainsKey(tile))
        {
            return _boxes[tile];
        }
        return null;
    }

    private void UpdateBoxTile(Vector2Int fromTile, Vector2Int toTile)
    {
        // Dictionary indexing throws if no box is tracked at fromTile, and Add throws if toTile
        // already holds one. TryMoveBox checks IsBoxAt before calling this.
        _mapData.UpdateBoxPosition(fromTile.x, fromTile.y, toTile.x, toTile.y);

        var box = _boxes[fromTile]; ;
        _boxes.Remove(fromTile);
        _boxes.Add(toTile, box);

        box.SetIsOnDest(_mapData.IsDest(toTile.x, toTile.y));
    }

    /// <summary>
    /// Pushes the box at tileIndex one tile away from the man, who must stand orthogonally next to
    /// it, and walks him into the box's old tile. It returns false, leaving destTileIndex at zero,
    /// when the box is missing, is not adjacent, or the tile beyond is outside the map, a wall or
    /// another box. For example, man (2,3) and box (3,3) give direction Right, so the box goes to
    /// (4,3) and the man to (3,3).
    /// </summary>
    public bool TryMoveBox(Vector2Int tileIndex, out Vector2Int destTileIndex, Action onArrived = null)
    {
        destTileIndex = Vector2Int.zero;
        if (!_mapData.IsBoxAt(tileIndex.x, tileIndex.y))
        {
            return false;
        }

        var manPosition = _mapData.manPosition;
        if (!IsAdjacent(manPosition, tileIndex))
        {
            return false;
        }

        Direction dir = Direction.Down;
        var success = CalculateDirection(manPosition, tileIndex, ref dir);
        if (!success)
        {
            return false;
        }

        var targetTile = AddDirection(tileIndex, dir);
        if(_mapData.IsOutOfRange(targetTile.x, targetTile.y))
        {
            return false;
        }

        if (_mapData.IsWallAt(targetTile.x, targetTile.y))
        {
            return false;
        }

        if (_mapData.IsBoxAt(targetTile.x, targetTile.y))
        {
            return false;
        }

        destTileIndex = targetTile;
        var box = PickBox(tileIndex);
        // The box animates toward its new position while MapData and the dictionary switch at
        // once.
        box.MoveTo(GetTilePosition(targetTile));
        UpdateBoxTile(tileIndex, targetTile);

        var nextManPosition = AddDirection(manPosition, dir);
        _mapData.UpdateManPosition(nextManPosition.x, nextManPosition.y);

        // A two-tile path from the old to the new man tile, so the push counts as one step.
        var tilePath = ListPool<Vector2Int>.Request();
        tilePath.Add(manPosition);
        tilePath.Add(nextManPosition);
        MoveMan(tilePath, onArrived);
        ListPool<Vector2Int>.Release(tilePath);

        return true;
    }

    /// <summary>
    /// Checks box tiles against destinations; with no boxes it returns true.
    /// </summary>
    public bool IsAllBoxOnDest()
    {
        foreach (var pair in _boxes)
        {
            var box = pair.Key;
            if (!_mapData.IsDest(box.x, box.y))
            {
                return false;
            }
        }
        return true;
    }

    private bool IsAdjacent(Vector2Int tile1, Vector2Int tile2)
    {
        // Manhattan distance of exactly 1, so diagonal neighbours and the same tile do not count.
        var offset = tile1 - tile2;
        return Mathf.Abs(offset.x) + Mathf.Abs(offset.y) == 1;
    }

    private AStar _aStar;
    private StageMap _aStarMap;
    /// <summary>
    /// Built on first use from astarMap; both caches are reset in Initilize.
    /// </summary>
    private AStar aStar
    {
        get
        {
            if (_aStar == null)
            {
                _aStar = AStar.Create(astarMap);
            }
            return _aStar;
        }
    }

    public StageMap astarMap
    {
        get
        {
            if (_aStarMap == null)
            {
                _aStarMap = new StageMap(mapData);
            }
            return _aStarMap;
        }
    }

    private bool FindPath(Vector2Int targetTile, List<Vector2Int> positionPath)
    {
        var man = mapData.manPosition;
        var idList = ListPool<int>.Request();
        positionPath.Clear();
        var ret = false;
        // The receiver aStar is evaluated before the arguments, and its getter creates _aStarMap
        // through astarMap, so that field is set by the time PositionToID runs.
        if (aStar.FindPath(_aStarMap.PositionToID(man), _aStarMap.PositionToID(targetTile), idList))
        {
            foreach (var id in idList)
            {
                var pos = _aStarMap.IDToPosition(id);
                positionPath.Add(pos);
            }

            ret = true;
        }
        ListPool<int>.Release(idList);
        return ret;
    }

    /// <summary>
    /// Undo for a man move: the man is snapped to backToTile with no animation, and step is lowered
    /// by stepCount. If he is still walking, the rest of that walk is counted first, as in MoveMan,
    /// and then cancelled along with all footprints.
    /// </summary>
    public void BackManTo(Vector2Int backToTile, int stepCount)
    {
        var step = _step;
        if (_man.isMoving)
        {
            step += _man.restStep;
            _man.StopMove();
            _foorMarkGenerator.ReleaseAll();
        }
        step -= stepCount;
        this.step = step;

        _mapData.UpdateManPosition(backToTile.x, backToTile.y);
        _man.transform.localPosition = GetTilePosition(backToTile);
    }

    /// <summary>
    /// Undo for a push: the box is stopped and snapped from fromTile to toTile, then the man is
    /// snapped to manToTile and one step is taken off.
    /// </summary>
    public void BackBoxTo(Vector2Int fromTile, Vector2Int toTile, Vector2Int manToTile)
    {
        var box = PickBox(fromTile);
        box.StopMove();
        UpdateBoxTile(fromTile, toTile);
        box.transform.localPosition = GetTilePosition(toTile);
        BackManTo(manToTile, 1);
    }

    /// <summary>
    /// 移动角色
    /// </summary>
    /// <param name="targetTile"></param>
    /// <param name="onArrived"></param>
    /// <returns>是否成功</returns>
    public ManMoveResult MoveManTo(Vector2Int targetTile, Action onArrived = null)
    {
        var path = ListPool<Vector2Int>.Request();
        var result = new ManMoveResult();
        if (FindPath(targetTile, path))
        {
            result.success = true;
            // The path includes the man's start tile, so a 4-tile path is 3 steps and, once the
            // start is removed, 3 footprints.
            result.stepCount = path.Count - 1;

            if (path.Count > 0)
            {
                MoveMan(path, onArrived);
                var posPath = TileListToPosition(path);
                posPath.RemoveAt(0);
                footMarkGenerator.Generate(posPath);
                ListPool<Vector2>.Release(posPath);
            }

            ListPool<Vector2Int>.Release(path);
            return result;
        }
        result.success = false;
        ListPool<Vector2Int>.Release(path);
        return result;
    }

    /// <summary>
    /// A horizontal offset wins over a vertical one; for adjacent tiles only one axis is non-zero.
    /// Equal tiles return false and leave dir unchanged.
    /// </summary>
    public static bool CalculateDirection(Vector2Int from, Vector2Int to, ref Direction dir)
    {
        var offset = to - from;

        if (offset.x > 0)
        {
            dir = Direction.Right;
            return true;
        }
        else if (offset.x < 0)
        {
            dir = Direction.Left;
            return true;
        }
        else if (offset.y > 0)
        {
            dir = Direction.Up;
            return true;
        }
        else if (offset.y < 0)
        {
            dir = Direction.Down;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Up adds +1 on y via Vector2Int.up, and GetTilePosition draws larger y lower on screen.
    /// </summary>
    public static Vector2Int AddDirection(Vector2Int position, Direction dir)
    {
        if (dir == Direction.Down)
        {
            return position + Vector2Int.down;
        }
        else if (dir == Direction.Left)
        {
            return position + Vector2Int.left;
        }
        else if (dir == Direction.Right)
        {
            return position + Vector2Int.right;
        }
        else if (dir == Direction.Up)
        {
            return position + Vector2Int.up;
        }
        else
        {
            // Any Direction other than the four handled throws.
            throw new Exception("unsupport dir " + dir);
        }
    }
}

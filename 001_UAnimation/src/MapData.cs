/*
 * Holds the state of one level grid parsed from text. It keeps a fixed width and height, wall,
 * target and box cells as sets of flat indices, the player's index, and a ground type for each
 * cell. Callers use x, y coordinates, and every query converts them with XY2Index. The Update
 * methods move a box or the player during play. Coordinates outside the grid map to -1, which no
 * set holds, so queries report nothing there.
 */
using System.Collections.Generic;
using UnityEngine;

//整个关卡地图状态的数据
public class MapData
{
    private int _width, _height;
    private HashSet<int> _dests, _boxes, _walls;
    private int _manPosition;
    private Dictionary<int, GroudType> _grouds = new Dictionary<int, GroudType>();

    public MapData(string content)
    {
        //把windows系统所有的换行都转成unix的换行
        content = content.Replace("\r", "");

        //把文件分成多行，逐行解析
        var lines = content.Split('\n');

        var dests = new HashSet<int>();
        var walls = new HashSet<int>();
        var boxes = new HashSet<int>();
        var grouds = new Dictionary<int, GroudType>();

        //第一行的长度就是关卡的宽
        int width = lines[0].Length;
        //关卡的高就是行数
        int height = lines.Length;

        // The fields are set before the loop because XY2Index reads GetWidth and GetHeight; while
        // these are still zero every index would come out as -1.
        _width = width;
        _height = height;
        _dests = dests;
        _walls = walls;
        _boxes = boxes;
        _grouds = grouds;

        for (int y = 0; y < lines.Length; ++y)
        {
            var line = lines[y];
            for (int x = 0; x < width; ++x)
            {
                var ch = x < line.Length ? line[x] : LevelParser.Symbols.Empty;
                var index = XY2Index(x, y);

                if (ch == LevelParser.Symbols.BoxOnDest)
                {
                    dests.Add(index);
                    boxes.Add(index);
                }
                else if (ch == LevelParser.Symbols.Dest)
                {
                    dests.Add(index);
                }
                else if (ch == LevelParser.Symbols.Man)
                {
                    // With several man symbols the last one read wins; with none, _manPosition
                    // stays 0, which is cell (0,0).
                    _manPosition = index;
                }
                else if (ch == LevelParser.Symbols.Wall)
                {
                    walls.Add(index);
                }
                else if (ch == LevelParser.Symbols.Box)
                {
                    boxes.Add(index);
                }
                else if (ch == LevelParser.Symbols.ManOnDest)
                {
                    _manPosition = index;
                    dests.Add(index);
                }

                // Only the Empty symbol gives Empty ground; walls, boxes, targets, the man and any
                // unlisted character all sit on Stone ground.
                if (ch == LevelParser.Symbols.Empty)
                {
                    grouds.Add(index, GroudType.Empty);
                }
                else
                {
                    grouds.Add(index, GroudType.Stone);
                }
            }
        }
    }

    /// <summary>
    /// Row-major order: in a 7-wide map, (3, 2) is 2*7 + 3 = 17; coordinates outside the grid give
    /// -1.
    /// </summary>
    private int XY2Index(int x, int y)
    {
        if (x < 0 || x >= this.GetWidth())
        {
            return -1;
        }
        if (y < 0 || y >= this.GetHeight())
        {
            return -1;
        }
        return y * this.GetWidth() + x;
    }

    /// <summary>
    /// The reverse of XY2Index: 17 in a 7-wide map gives (3, 2).
    /// </summary>
    private Vector2Int Index2XY(int index)
    {
        var y = Mathf.FloorToInt(index / GetWidth());
        return new Vector2Int(index % GetWidth(), y);
    }

    public int GetWidth()
    {
        return _width;
    }

    public int GetHeight()
    {
        return _height;
    }

    public bool IsOutOfRange(int x, int y)
    {
        return x < 0 || x >= GetWidth() || y < 0 || y >= GetHeight();
    }

    public bool IsDest(int x, int y)
    {
        var index = XY2Index(x, y);
        return _dests.Contains(index);
    }

    public bool IsBoxAt(int x, int y)
    {
        var index = XY2Index(x, y);
        return _boxes.Contains(index);
    }

    public void UpdateBoxPosition(int fromX, int fromY, int toX, int toY)
    {
        // If the source holds no box, the error is logged and nothing changes; the target cell is
        // not checked for walls or other boxes.
        var fromIndex = XY2Index(fromX, fromY);
        var toIndex = XY2Index(toX, toY);
        if (!_boxes.Contains(fromIndex))
        {
            Debug.LogErrorFormat("there is no box at {0} {1}", fromX, fromY);
            return;
        }
        _boxes.Remove(fromIndex);
        _boxes.Add(toIndex);
    }

    public bool IsManAt(int x, int y)
    {
        var index = XY2Index(x, y);
        return _manPosition == index;
    }

    public Vector2Int manPosition
    {
        get
        {
            return this.Index2XY(_manPosition);
        }
    }

    public void UpdateManPosition(int x, int y)
    {
        var index = XY2Index(x, y);
        _manPosition = index;
    }

    public bool IsWallAt(int x, int y)
    {
        var index = XY2Index(x, y);
        return _walls.Contains(index);
    }

    public ObjectType GetObjectTypeAt(int x, int y)
    {
        // A box is reported before a wall or the man, and targets are not objects, so a box on a
        // target returns Box.
        if (IsBoxAt(x, y))
        {
            return ObjectType.Box;
        }
        else if (IsWallAt(x, y))
        {
            return ObjectType.Wall;
        }
        else if (IsManAt(x, y))
        {
            return ObjectType.Man;
        }
        else
        {
            return ObjectType.None;
        }
    }

    public GroudType GetGroundType(int x, int y)
    {
        var index = XY2Index(x, y);

        // Cells outside the grid have no entry and read as Empty.
        if (_grouds.ContainsKey(index))
        {
            return _grouds[index];
        }

        return GroudType.Empty;
    }
}

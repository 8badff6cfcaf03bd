/// <summary>
/// Shared enums and small structs for movement directions, ground and object kinds, move outcomes
/// and star counts.
/// </summary>
public enum Direction
{
    Up,
    Down,
    Left,
    Right,
}

public enum GroudType
{
    Empty,
    Stone,
}

public struct ManMoveResult
{
    public bool success;
    public int stepCount;
}

public enum ObjectType
{
    None,
    Wall,
    Box,
    Man,
}

public struct StarCountInfo
{
    public int star;
    public int totalStar;
}

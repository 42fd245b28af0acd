/*
 * Enumerations shared by the game logic: colours, cube colour orders, face positions, grid moves
 * and operations, and labels for cube changes, elimination ratings and replay kinds.
 */
namespace Assets.Scripts.Logic
{
    /// <summary>
    /// None is first, so default(Color) is None.
    /// </summary>
    public enum Color
    {
        None,
        Red,
        Yellow,
        Blue,
    }

    /// <summary>
    /// The six members are all six orders of the three colours.
    /// </summary>
    public enum CubeType
    {
        Yellow_Blue_Red,
        Yellow_Red_Blue,
        Blue_Red_Yellow,
        Blue_Yellow_Red,
        Red_Blue_Yellow,
        Red_Yellow_Blue,
    }

    /// <summary>
    /// Face i is opposite face i + 3; Cube gives both the same colour.
    /// </summary>
    public enum CubeFaceIndex
    {
        Up,
        Front,
        Left,
        Down,
        Back,
        Right,
    }

    public enum GridDirection
    {
        Up,
        Down,
        Left,
        Right,
    }

    public enum GridOp
    {
        Select,
        Cancel,
        CancelAll,
        Exception,
    }

    public enum CubeChangeType
    {
        None,
        Init,
        Next,
        Revert,
    }

    public enum EliminateLevel
    {
        Good,
        Great,
        Bravo,
    }

    public enum ReplayType
    {
        NormalReplay,
        BravoReplay,
    }
}

/// <summary>
/// Pooled tile whose TYPE runs NONE, then A to F; Board upgrades a tile by adding one.
/// </summary>
public class Tile : BMRecycler
{
    public enum TYPE
    {
        NONE,
        A,
        B,
        C,
        D,
        E,
        F,
    }

    public TYPE Type;
}

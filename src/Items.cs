public class Items
{
    /// <summary>
    /// The best score so far.
    /// </summary>
    public static int bestScore;
}

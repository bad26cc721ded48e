/// <summary>
/// Shared constants: City and CityProgress divide merge counts by MergesPerGrade, so changing it
/// changes both the grade reached and the level shown; the strings are the hint and confirm texts
/// players read.
/// </summary>
public static class GameData
{
    public const int MergesPerGrade = 10;

    public const string StartMessage = "Tap an empty cell to build there. Three alike in a row merge into a bigger building.";
    public const string ItemMessage = "Tap a building to pull it down with an item.";
    public const string LandmarkableMessage = "Three linked E buildings can become a landmark: tap one of them.";
    public const string CrisisMessage = "Nothing can merge any more. Pull a building down with an item.";
    public const string MadeLv10Message = "You built an E building!";
    public const string LandmarkedMessage = "A landmark stands in your city!";
    public const string TutorialEndMessage = "Well done! Now build your own city.";
    public const string DestroyMessage = "Pull this building down with one item?";
    public const string MergeLv10Message = "Make these E buildings a landmark?";
}

/// <summary>
/// Board's tutorial steps: PLACE first, then MERGE, each set through SetStep.
/// </summary>
public enum TutorialStep
{
    PLACE,
    MERGE,
}

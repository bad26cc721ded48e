/// <summary>
/// Adds nothing to CommonPopup; it names a separate yes/no popup.
/// </summary>
public class ContinuePopup : CommonPopup
{
}

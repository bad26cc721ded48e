/// <summary>
/// Adds nothing to CommonPopup; only its type tells it apart.
/// </summary>
public class RestartPopup : CommonPopup
{
}

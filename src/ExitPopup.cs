/// <summary>
/// Same yes/no behaviour as CommonPopup, under its own type.
/// </summary>
public class ExitPopup : CommonPopup
{
}

/// <summary>
/// CommonPopup's yes/no behaviour, unchanged, under its own type.
/// </summary>
public class InducePopup : CommonPopup
{
}

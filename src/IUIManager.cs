/// <summary>
/// Calls popups make back into the UI: a paid shop item and the contact button.
/// </summary>
public interface IUIManager
{
    void OnBuyItem(ShopPopup.ITEM item);

    void OnClickContact();
}

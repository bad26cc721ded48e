/*
 * Each item button starts a purchase through UncleBill with the enum name lowercased, so ITEM_15
 * is sent as "item_15", and only a paid result reaches the UI manager's OnBuyItem. Buying leaves
 * the popup open; only the close button hides it and calls the callback.
 */
using System;
using UnityEngine;
using PriveLio.Store;

public class ShopPopup : MonoBehaviour
{
    public enum ITEM
    {
        ITEM_5,
        ITEM_15,
        ITEM_30,
        NO_ADS,
    }

    private IUIManager uiManager;

    private Action onClose;

    public void Show(IUIManager uiManager, Action onClose)
    {
        this.uiManager = uiManager;
        this.onClose = onClose;
        gameObject.SetActive(true);
    }

    public void OnClickItem5()
    {
        Buy(ITEM.ITEM_5);
    }

    public void OnClickItem15()
    {
        Buy(ITEM.ITEM_15);
    }

    public void OnClickItem30()
    {
        Buy(ITEM.ITEM_30);
    }

    public void OnClickNoAds()
    {
        Buy(ITEM.NO_ADS);
    }

    public void OnClickClose()
    {
        gameObject.SetActive(false);
        onClose();
    }

    private void Buy(ITEM item)
    {
        UncleBill.Purchase(item.ToString().ToLower(), (paid) =>
        {
            if (paid)
            {
                uiManager.OnBuyItem(item);
            }
        });
    }
}

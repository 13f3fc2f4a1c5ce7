/*
 * Shows the offer to buy a spin of the big-win wheel. Open fills it from the economy's
 * bigWinWheel, and the buy button hands that wheel's good id to PurchaseManager.
 */
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The offer after a big win: buy a spin of the wheel, whose slices multiply the win.
/// </summary>
public class BigWinWheelManager : MonoBehaviour
{
    public LuckyWheelItem[] WheelItems;
    public Text WinChipsText;
    public Text PriceText;

    public void Open(long chips)
    {
        LuckyWheel bigWinWheel = EconomyController.Instance.Economy.bigWinWheel;
        // Stops at the shorter of the two lists. With 8 items and 6 wheel entries, items 6 and 7
        // keep their old text.
        for (int i = 0; i < WheelItems.Length && i < bigWinWheel.wheel.Count; i++)
        {
            WheelItems[i].SetMultiplierText(bigWinWheel.wheel[i].multiplier);
        }
        WinChipsText.text = chips.ToString("#,##0");
        PriceText.text = "$" + bigWinWheel.pricing.price;
        AnalyticsManager.LogPresentOffer(bigWinWheel.pricing.goodId, "bigwinwheel", bigWinWheel.pricing.price);
        gameObject.SetActive(true);
    }

    public void OnClickBuyButton()
    {
        // PurchaseManager chooses the crediting route from the id's text before its first
        // underscore.
        PurchaseManager.Instance.BuyProduct(EconomyController.Instance.Economy.bigWinWheel.pricing.goodId);
    }
}

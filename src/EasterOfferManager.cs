using System.Collections.Generic;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The festival offer: one ShopItem row per good of the shop; a tap on a row buys that good.
/// </summary>
public class EasterOfferManager : MonoBehaviour
{
    public GameObject ShopItemPrfb;
    public GridLayoutGroup ShopItemGrid;

    private Shop shop;
    private readonly List<GameObject> rows = new List<GameObject>();

    public void Open(Shop shop)
    {
        this.shop = shop;
        foreach (var row in rows)
        {
            Destroy(row);
        }
        rows.Clear();

        for (int i = 0; i < shop.shopGoods.Count; i++)
        {
            ShopGood good = shop.shopGoods[i];
            GameObject go = Instantiate(ShopItemPrfb, ShopItemGrid.transform);
            ShopItem item = go.GetComponent<ShopItem>();
            item.Index = i;
            item.action = Buy;
            item.SetOriginalText(good.originalPrice);
            item.SetBonusText(good.bonus);
            item.SetVipPoint(good.vipPoint);
            item.SetTotalText(good.chips);
            item.SetPriceText(good.price);
            rows.Add(go);
            AnalyticsManager.LogPresentOffer(good.id, "festival", good.price);
        }

        gameObject.SetActive(true);
    }

    private void Buy(int index)
    {
        PurchaseManager.Instance.BuyProduct(shop.shopGoods[index].id);
    }
}

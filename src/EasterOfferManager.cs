using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The festival offer, and the shop and the timely offer that ask their Route for their goods: one
/// ShopItem row per good of the shop; a tap on a row buys that good.
/// </summary>
public class EasterOfferManager : MonoBehaviour
{
    public GameObject ShopItemPrfb;
    public GridLayoutGroup ShopItemGrid;
    public string Route = AppClient.ListFestivalShop;

    private Shop shop;
    private readonly List<GameObject> rows = new List<GameObject>();

    /// <summary>Opens with the goods of the shop (the reply's deal) that Route answers.</summary>
    public void Open()
    {
        PomeloConnector.Instance.Execute(Route, new JsonObject(), data => Open(JsonHelper.DeserializeObject<Shop>(data["deal"])));
    }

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
            AnalyticsManager.LogPresentOffer(good.id, good.id.Split('_')[0], good.price);
        }

        gameObject.SetActive(true);
    }

    private void Buy(int index)
    {
        PurchaseManager.Instance.BuyProduct(shop.shopGoods[index].id);
    }
}

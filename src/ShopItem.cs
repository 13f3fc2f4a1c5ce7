/*
 * Shows one shop entry. Its setters write formatted values into the linked Text and Image
 * components. Click reports this entry's Index through the action delegate.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ShopItem : MonoBehaviour
{
    public Text Original;
    public Text Bonus;
    public Text VipPoint;
    public Text Total;
    public Text Price;
    public Image CurrentTierImg;
    public Image SecondaryBestImg;

    public GameObject BonusDisplay;

    public Action<int> action;

    public int Index;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void HideBonusDisplay()
    {
        BonusDisplay.SetActive(false);
    }

    public void EnableSecondaryBestImg()
    {
        SecondaryBestImg.gameObject.SetActive(true);
    }

    public void SetOriginalText(double money)
    {
        Original.text = "SALE: $" + money;
    }

    public void SetCurrentTier(string resourcePath)
    {
        // Resources.Load returns null for a missing path, which clears the image.
        var sprite = Resources.Load<Sprite>(resourcePath);
        CurrentTierImg.sprite = sprite;
    }

    public void SetBonusText(string percent)
    {
        Bonus.text = percent;
    }

    public void SetVipPoint(int point)
    {
        // Group separators come from the format, so 12500 shows as "+ 12,500 VIP".
        VipPoint.text = "+ " + point.ToString("#,##0") + " VIP";
    }

    public void SetTotalText(long money)
    {
        Total.text = money.ToString("#,##0");
    }

    public void SetPriceText(double price)
    {
        // Uses the default double formatting, so 4.99 shows as "$4.99".
        Price.text = "$" + price;
    }

    public void Click()
    {
        Debug.Log("I am clicked");
        // Only invokes the action when one is assigned. Index tells the listener which entry was
        // clicked.
        if (action != null)
        {
            action(Index);
        }
    }
} 

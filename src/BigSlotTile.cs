/*
 * A reel cell that shows a sprite, an optional amount label and two effect overlays that can be
 * switched on and off. SetIndex places the cell by index, and Reset hides the label and both
 * overlays so a reused cell starts blank.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class BigSlotTile : SlotTileBase
{
    public TextMeshProUGUI NumberText;
    public ImageAnimator BonusEffect;
    public ImageAnimator LightningEffect;

    public void SetRandomType()
    {
        _type = UnityEngine.Random.Range(0, Sprites.Length - 1);
        ShapeImage.sprite = Sprites[_type];
    }

    public void SetIndex(int index)
    {
        this.idx = index;
        // Index 0 sits at the wheel origin and each further index is one tile height lower; for
        // example, index 2 with height 100 lands at y = -200.
        transform.localPosition = Vector3.down * index * _height;
    }

    public void ShowNumberText(string text)
    {
        // Null or empty input returns here without touching the label, so any earlier value stays
        // as it was.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        string showStr = text;
        int val;
        // Only text that parses as a whole number gets a dollar sign, so "250" shows as "$250",
        // while "1.5" or a word is shown as given.
        if (int.TryParse(text, out val))
        {
            showStr = "$" + text;
        }

        NumberText.text = showStr;
        NumberText.gameObject.SetActive(true);
    }

    public void HideNumberText()
    {
        NumberText.gameObject.SetActive(false);
    }

    public void ShowBonusEffect(bool bShow)
    {
        BonusEffect.gameObject.SetActive(bShow);
    }

    public void ShowLightningEffect(bool bShow)
    {
        LightningEffect.gameObject.SetActive(bShow);
    }

    public override void Reset()
    {
        HideNumberText();
        ShowBonusEffect(false);
        ShowLightningEffect(false);
    }
}

/*
 * Unity tile for one slot cell that shows a sprite chosen by type and can flash a highlight
 * overlay once. ShowHighLight turns the overlay on or off. While the object is active in the
 * hierarchy, it also starts a coroutine that fades the overlay alpha from 0.2 up to 0.8 and back
 * over 0.8 seconds, then hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighLightSlotTile : MonoBehaviour {

    public Sprite[] sprites;
    public Image shapeImage;
    public Image HighLight;

    private int _type;
    private Color OriHighlightColor = new Color(1, 1, 1, 0.2f);
    private float _FlashIntervalTime = 0.8f;
    private float _CurFlashPassTime = 0;

    // Use this for initialization
    void Start() {

    }

    private void OnEnable()
    {
        // The overlay starts hidden every time the tile is enabled.
        HighLight.gameObject.SetActive(false);
    }

    void Update() {

    }

    public void SetTileType(int type)
    {
        _type = type;
        // type indexes sprites directly, so it must lie within the array's bounds.
        shapeImage.sprite = sprites[type];
    }


    public void ShowHighLight(bool bShow)
    {
        HighLight.gameObject.SetActive(bShow);
        if (this.gameObject.activeInHierarchy)
        {
            // The coroutine starts even when bShow is false. Each call starts a new one, and
            // overlapping runs share _CurFlashPassTime.
            StartCoroutine(HighlightFlashTile());
        }
    }

    IEnumerator HighlightFlashTile()
    {
        _CurFlashPassTime = 0;
        float halfFlashIntervalTime = _FlashIntervalTime / 2;
        Color oriColor = OriHighlightColor;
        Color targetColor = new Color(oriColor.r,oriColor.g,oriColor.b,0.8f);
        do
        {
            _CurFlashPassTime += Time.deltaTime;
            if (_CurFlashPassTime < halfFlashIntervalTime)
            {
                // Example: 0.2 s in, the fraction is 0.2/0.4 = 0.5, so alpha is 0.5 on the way up.
                HighLight.color = Color.Lerp(oriColor, targetColor, (_CurFlashPassTime / halfFlashIntervalTime));
            }
            else if (_CurFlashPassTime >= halfFlashIntervalTime && _CurFlashPassTime < _FlashIntervalTime)
            {
                HighLight.color = Color.Lerp(targetColor, oriColor, ((_CurFlashPassTime - halfFlashIntervalTime) / halfFlashIntervalTime));
            }
            else
            {
                // Once the full 0.8 s has passed, the colour is reset and the overlay is hidden
                // before the loop ends.
                _CurFlashPassTime = 0;
                HighLight.color = oriColor;
                HighLight.gameObject.SetActive(false);
                break;
            }
            yield return null;
        } while (true);

    }
}

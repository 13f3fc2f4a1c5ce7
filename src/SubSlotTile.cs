/*
 * A small sub-wheel cell that takes a random sprite and is placed one tile height lower per index.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class SubSlotTile : SlotTileBase
{
    public void SetRandomType()
    {
        _type = UnityEngine.Random.Range(0, Sprites.Length - 1);
        ShapeImage.sprite = Sprites[_type];
    }

    public void SetIndex(int index)
    {
        this.idx = index;
        transform.localPosition = Vector3.down * index * _height;
    }
}

/*
 * Shows one diamond animation at a time: each play request first hides every effect, then turns on
 * and plays the one at the given index.
 */
using UnityEngine;

public class DiamondHighlight_QuickHit2 : MonoBehaviour
{
    public ImageAnimator[] DiamondEffects;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayDiamondEffect(int index)
    {
        Reset();
        // An index at or past the array end leaves every effect hidden.
        if (index < DiamondEffects.Length)
        {
            DiamondEffects[index].gameObject.SetActive(true);
            DiamondEffects[index].Play();
        }
    }

    public void Reset()
    {
        for (int i = 0; i < DiamondEffects.Length; i++)
        {
            DiamondEffects[i].gameObject.SetActive(false);
        }
    }
}

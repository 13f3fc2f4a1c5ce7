/*
 * Animates a UI Image frame by frame by swapping in sprites from an array. Update adds up frame
 * time and moves one frame forward each time the total passes rate, which is 1/framesPerSecond.
 * The first pass runs through every sprite. At the end, OnAnimEnd either hides the object, stops
 * the animation, or switches to loop mode, which cycles from loopBeginIndex up to loopEndIndex.
 * OnEnable and Play reset the position, and Awake sets loopEndIndex to the last sprite when it is
 * 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ImageAnimator : MonoBehaviour
{
    public Sprite[] sprites;
    public float framesPerSecond;
    Image showImage;
    private int mCurIndex = 0;
    private float mUpdate = 0f;
    private float mDelta = 0f;
    public int loopBeginIndex = 0;
    public int loopEndIndex = 0;
    public bool IsHideWhenEnd=false;
    public bool IsStayAtEnd=false;

    private float rate;

    private bool isInLoop;

    [ContextMenu("Sort Sprites by Name")]
    private void SortSpriteByName()
    {
        if (sprites.Length > 0)
        {
            if (sprites[0].name.Contains("_"))
            {
                // Sorts by the number after the first underscore, so "a_2" comes before "a_10".
                // int.Parse throws if that part is not numeric.
                Array.Sort(sprites, (a, b) =>
                {
                    int aIndex = int.Parse(a.name.Split(new char[] { '_' })[1]);
                    int bIndex = int.Parse(b.name.Split(new char[] { '_' })[1]);
                    return aIndex.CompareTo(bIndex);
                }
                );
            }
            else
            {
                Array.Sort(sprites, (a, b) =>
                {
                    return a.name.CompareTo(b.name);
                }
                );
            }
        }
    }

    private void OnEnable()
    {
        if (IsPlayOnEnable)
        {
            mCurIndex = 0;
            mDelta = 0f;
            mActive = true;
        }
        else
        {
            mActive = false;
        }
    }

    void Awake()
    {
        showImage = GetComponent<Image>();
        if (framesPerSecond > 0)
        {
            mUpdate = Time.time + 1f / framesPerSecond;
        }

        // At 12 fps this is about 0.083 s per frame.
        rate = 1.0f / this.framesPerSecond;

        if (loopEndIndex == 0)
        {
            loopEndIndex = sprites.Length-1;
        }
    }

    public void SetFrameTime(float time)
    {
        // Scales the frame duration: a time of 2 at 10 fps gives 0.2 s per frame.
        rate = time / this.framesPerSecond;
    }

    void Update()
    {
        if (mActive && framesPerSecond != 0f && sprites != null && sprites.Length > 0)
        {
            mDelta += Time.deltaTime;

            if (rate < mDelta)
            {
                // Leftover time carries over rather than being dropped, but at most one frame
                // advances per Update.
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                // Increment the indices
                mCurIndex++;

                if (isInLoop)
                {
                    // In loop mode, reaching loopEndIndex jumps back to loopBeginIndex. With begin
                    // 2 and end 5, the frames shown are 2, 3, 4, 2, and so on.
                    if (mCurIndex >=loopEndIndex)
                    {
                        OnAnimEnd();
                    }
                }
                else
                {
                    if (mCurIndex >= sprites.Length)
                    {
                        OnAnimEnd();
                    }
                }
         
                if (showImage != null)
                {
                    // When OnAnimEnd has stopped playback, the image shows frame 0 unless
                    // IsStayAtEnd keeps the current sprite.
                    if(mActive)
                        showImage.sprite = sprites[mCurIndex];
                    else
                    {
                        if (!IsStayAtEnd)
                            showImage.sprite = sprites[0];
                    }
                }
            }
        }
    }

    /// <summary>
    /// startIndex indexes sprites directly, so it must be below sprites.Length.
    /// </summary>
    public void Play(int startIndex=0)
    {
        mCurIndex = startIndex;
        showImage.sprite = sprites[mCurIndex];
        mActive = true;
        mDelta = 0f;
    }

    public void OnAnimEnd()
    {
        mCurIndex = 0;
        if (IsHideWhenEnd)
        {
            mActive = false;
            this.gameObject.SetActive(false);
        }
        else
        {
            // Without looping, mActive turns false and Update stops advancing.
            mActive = IsLoop;
            if (IsLoop)
            {
                isInLoop = true;
                mCurIndex = loopBeginIndex;
            }
        }
    }

    public bool IsPlayOnEnable = true;
    public bool IsLoop = true;
    private bool mActive = true;
}

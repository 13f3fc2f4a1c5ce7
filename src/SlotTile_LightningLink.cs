/*
 * A main-reel cell that can host a small sub wheel for respins and can flash when chosen. The
 * positioning methods park the tile above the column and tween it to a slot computed from its
 * sequence number and height. ShowChoice runs two coroutines that pulse the shape toward gray and
 * fade the highlight, and StopShowChoice cancels both. StartRollSubWheel hides the shape and steps
 * the sub wheel once per repeat interval. When the sub wheel ends, OnSubWheelEnd copies the landed
 * type, turns a ball hit into a numbered lightning tile and passes the hit tile to
 * OnSubWheelMoveEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class SlotTile_LightningLink : SlotTileBase
{
    public SlotMachine slotMachine;
    public int LineIdx;

    //识别线图片宽度
    private float lineSeperator;

    //当前滚轮格子使用的识别线索引
    private int _winLineIndex = 0;
    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public ImageAnimator BonusEffect;
    public ImageAnimator LightningEffect;
    public AnimationCurve GrayFlashCurve;
    public SubSlotWheel SubWheel;
    public TextMeshProUGUI NumberText;

    private Coroutine _FlashGrayConroutine = null; // for win line tile flash.
    private Coroutine _WinHighlightCoroutine = null; // for win line tile flash.
    private Coroutine _ExpectWinHighlightCoroutine = null; // for expect win line tile flash.

    public int WinLineIndex
    {
        get
        {
            return _winLineIndex;
        }
        set
        {
            _winLineIndex = value;
        }
    }

    /// <summary>
    /// The number held for a respin is set when the sub wheel starts or when the wheel places a
    /// type-12 result, and it is shown only if the sub wheel lands on the ball type.
    /// </summary>
    private string _respinTargetNumStr = "";
    public string RespinTargetNumStr
    {
        get
        {
            return _respinTargetNumStr;
        }
        set
        {
            _respinTargetNumStr = value;
        }
    }
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);     // for Win Line animation.
    /// <summary>
    /// Captured in Awake, so the highlight flash can fade away from this color and back to it.
    /// </summary>
    private Color OriWinHighlightColor;

    public bool isMove;

    // 滚轮结束回调
    public delegate void OnSubWheelMoveEndMethod(SlotTileBase hitTile);
    public delegate void OnSubWheelMoveTimesLeftMethod(int count);

    /// <summary>
    /// Called once per sub-wheel step with the steps left, counting down to 1.
    /// </summary>
    public OnSubWheelMoveTimesLeftMethod OnSubWheelMoveTimesLeft;
    //滚轮结束回调
    public OnSubWheelMoveEndMethod OnSubWheelMoveEnd;

    protected override void Awake()
    {
        base.Awake();
        // The color is saved before any flash can run, because WinHighlightFlashTile builds its
        // transparent target from it.
        OriWinHighlightColor = HighLight.color;

        // Wired here so that every stop of the sub wheel comes back to OnSubWheelEnd.
        SubWheel.OnWheelMoveEnd = OnSubWheelEnd;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Draws the tile outline in the Scene view every frame from the half extents mapped
        // through the transform, so positions can be checked in the editor.
        Vector3 leftTop = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        Vector3 rightTop = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 leftBottom = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        Vector3 rightBottom = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));
        Debug.DrawLine(leftTop, rightTop, Color.red);
        Debug.DrawLine(rightTop, rightBottom, Color.red);
        Debug.DrawLine(leftBottom, rightBottom, Color.red);
        Debug.DrawLine(leftTop, leftBottom, Color.red);
    }

    public float GetShapeHeight()
    {
        // This returns the sprite's y extent, which is its height in the sprite's own space.
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }

    public void ShowChoice(float t, int loopLimit)
    {
        HighLight.gameObject.SetActive(true);
        // A running flash is stopped before a new one starts, so two coroutines never write the
        // same color at once and the stored reference always points at the live one.
        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
        }
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));

        // 调色板
        if (_FlashGrayConroutine != null)
        {
            StopCoroutine(_FlashGrayConroutine);
        }
        // Both flashes share t and loopLimit, so they pulse in step.
        _FlashGrayConroutine = StartCoroutine(GrayFlashTile(t, loopLimit));
    }

    public void StopShowChoice()
    {
        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
            _WinHighlightCoroutine = null;
        }
        if (_FlashGrayConroutine != null)
        {
            StopCoroutine(_FlashGrayConroutine);
            _FlashGrayConroutine = null;
        }
        // Restoring white is needed because a gray flash stopped partway leaves the shape
        // mid-fade.
        ShapeImage.color = Color.white;
        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    #region Animations
    IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        Color oriColor = Color.white;
        Color targetColr = _FlashGrayColor;

        yield return LoopFlashImage(ShapeImage, oriColor, targetColr, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color oriColor = OriWinHighlightColor;
        // The target keeps the same color with alpha 0, so the highlight fades out and back in
        // without changing hue.
        Color targetColr = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);

        yield return LoopFlashImage(HighLight, oriColor, targetColr, loopLimit, time, GrayFlashCurve, true);       // for Win (Curve)
    }

    /// <summary>
    /// Each frame adds deltaTime to the elapsed time and lerps from the source color to the
    /// destination color by the curve value at the loop fraction. When a loop's time is used up,
    /// the color snaps back to the source and the loop count rises. With oneLoopTime 0.5 and
    /// loopLimit 2 it ends after about one second, while a loopLimit of 0 or less never ends and
    /// must be stopped with StopCoroutine. bInverse swaps the source and destination colors.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0.0f;

        var srcColor = bInverse ? targetColor : oriColor;
        var dstColor = bInverse ? oriColor : targetColor;

        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;

            if (curFlashPassTime < oneLoopTime)
            {
                var animValue = animCurve.Evaluate(curFlashPassTime / oneLoopTime);

                image.color = Color.Lerp(srcColor, dstColor, animValue);
            }
            else    // end flash
            {
                curFlashPassTime = 0.0f;
                // The frame that crosses the loop boundary shows the plain source color instead of
                // a lerped value, so each loop restarts cleanly.
                image.color = srcColor;

                loopCount++;
            }

            if (loopLimit > 0 && loopCount >= loopLimit)
            {
                if (bDisableWhenEnd)
                {
                    image.gameObject.SetActive(false);
                }
                break;
            }

            yield return null;
        }

        yield return null;
    }
    #endregion

    //一般状态移动
    public void MoveTo(int seq, bool bIsHalfOffset)
    {
        // With height 100, seq 2 goes to y = -250 with the half offset and to y = -200 without it.
        float posY = seq * _height + (bIsHalfOffset ? _halfHeight : 0);

        tf.localPosition = Vector3.down * posY;
    }

    //上滚动前将格子移动到顶端
    public override void MoveToTop()
    {
        // Parks the tile one and a half heights above the origin, for example y = 150 for height
        // 100, which is one cell above the slot TweenMoveTo gives seq 0.
        float targetY = _height + _halfHeight;

        tf.localPosition = -Vector3.down * targetY;
    }

    // Tween动态移动
    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        // Slot seq sits at y = -(seq * height - half height): with height 100, seq 0 is at 50, seq
        // 1 at -50 and seq 3 at -250, so a tile parked by MoveToTop drops exactly one cell.
        float targetY = seq * _height - _halfHeight;

        TweenMove(tf, tf.localPosition, Vector3.down * targetY, easeType, fTime, isLastTileMove);
    }

    // 通用延时方法
    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        // Waits the given seconds and then invokes the callback, so callback must be non-null.
        yield return new WaitForSeconds(dTime);
        callback();
    }

    #region WinLine
    void InitWinLinePos()
    {
        // This is the gap that lets MaxWinLinePerTile lines of WinLineWidth fill the tile height
        // edge to edge; for example, height 100, width 10 and four lines give (100 - 40) / 3 = 20.
        lineSeperator = (_height - GameDefines.WinLineWidth * GameDefines.MaxWinLinePerTile) / (GameDefines.MaxWinLinePerTile - 1);
    }

    //取得当前可用的识别线开始位置
    public Vector3 GetCurAvailableWinLinePos(bool leftOrRight)
    {
        // The spacing is recomputed on every call, so it follows the current tile height.
        InitWinLinePos();
        float lateralX = leftOrRight ? -_halfWidth : _halfWidth;
        float x = transform.position.x + lateralX;
        // The offset from the tile's top edge to the center of the current line is width * (index
        // + 0.5) + index * spacing; with the numbers above, index 1 gives 15 + 20 = 35. This
        // offset is applied to z while y is kept.
        float z = transform.position.z + _halfHeight - GameDefines.WinLineWidth * (_winLineIndex + 0.5f) - _winLineIndex * lineSeperator;
        return new Vector3(x, transform.position.y, z);
    }

    //取得识别线开始位置
    Vector3 GetWinLinePosAt(int index, bool leftOrRight)
    {
        float lateralX = leftOrRight ? -_width / 2 : _width / 2;
        float x = transform.position.x + lateralX;
        float y = transform.position.y + _height / 2 - GameDefines.WinLineWidth * (index + 0.5f) - index * lineSeperator;
        return new Vector3(x, y, transform.position.z);
    }

    //标记当前格子的识别线已经使用
    public void MoveToNextAvailableIndex()
    {
        // The index wraps around, so with four lines per tile, index 3 goes back to 0 and later
        // lines reuse the first slot.
        WinLineIndex = (WinLineIndex + 1) % GameDefines.MaxWinLinePerTile;
    }
    #endregion

    //取得水平方向的识别线开始位置
    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        float lateralX = leftOrRight ? -_halfWidth : _halfWidth;
        // Returns a point on the left or right edge at the tile's center height, for a line drawn
        // straight across.
        return new Vector3(transform.position.x + lateralX, transform.position.y, transform.position.z);
    }

    public void ShowLightningEffect(bool bShow)
    {
        LightningEffect.gameObject.SetActive(bShow);
    }

    public void ShowBonusEffect(bool bShow)
    {
        BonusEffect.gameObject.SetActive(bShow);
    }

    public void ShowNumberText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        string showStr = text;
        int val;
        // Whole-number text gets a dollar prefix and other text is shown as given; empty text
        // returns early above.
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

    public override void Reset()
    {
        // Sub-wheel visibility and any running flash are left as they are; HideSubWheel and
        // StopShowChoice handle those.
        WinLineIndex = 0;   //重置识别线索引
        _respinTargetNumStr = "";
        ShowBonusEffect(false);
        ShowLightningEffect(false);
        HideNumberText();
    }

    public float StartRollSubWheel(int targetType, string targetNumberStr, int rollTimes)
    {
        // The sub wheel replaces the shape image while it spins; the target type goes to the sub
        // wheel, and the number is held until a ball hit shows it.
        ShapeImage.gameObject.SetActive(false);
        SubWheel.gameObject.SetActive(true);
        SubWheel.TargetTypeID = targetType;
        _respinTargetNumStr = targetNumberStr;

        StartCoroutine(RollSubWheel(rollTimes, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
        // Returns an estimate of the spin length, counting each non-final step as RepeatTime plus
        // 0.01 s and then the final ease; for example, rollTimes 3, RepeatTime 0.1 and
        // TheLastMoveTime 0.5 give 2 * 0.11 + 0.5 = 0.72 s.
        return ((rollTimes - 1) * (GameDefines.RepeatTime + 0.01f) + GameDefines.TheLastMoveTime);
    }

    IEnumerator RollSubWheel(int count, float fRepeatTime, float fLastMoveTime)
    {
        while (true)
        {
            // A count of 0 or less ends the coroutine before any step runs.
            if (count <= 0)
            {
                break;
            }

            if (OnSubWheelMoveTimesLeft != null)
            {
                OnSubWheelMoveTimesLeft(count);
            }

            // Passing the falling count makes the sub wheel show random types until count reaches
            // 1, when it places TargetTypeID and eases elastically.
            SubWheel.RollCells(count, fRepeatTime, fLastMoveTime);
            // The next step starts one repeat interval later, which is the same time a linear step
            // is given.
            yield return new WaitForSeconds(fRepeatTime);
            count--;
        }
    }

    /// <summary>
    /// Because the method is virtual, a subclass can treat another type id as the ball; 12 matches
    /// the numbered type the wheel checks.
    /// </summary>
    public virtual int GetBallTypeID()
    {
        return 12;
    }

    public void HideSubWheel()
    {
        ShapeImage.gameObject.SetActive(true);
        SubWheel.gameObject.SetActive(false);
    }

    void OnSubWheelHitBall()
    {
        // The tile takes the ball type and shows the held number, the sub wheel gives way to the
        // shape, the lightning effect turns on, and a punch of 0.4 over 0.5 s with 3 vibrations
        // marks the hit.
        SetTileType(GetBallTypeID());
        ShowNumberText(_respinTargetNumStr);

        HideSubWheel();
        ShowLightningEffect(true);

        transform.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.5f, vibrato: 3);
    }

    void OnSubWheelEnd(SlotWheelBase wheel)
    {
        SubSlotWheel subWheel = wheel as SubSlotWheel;
        // Index 0 is where the final step of the sub wheel puts TargetTypeID.
        SlotTileBase hitTile = subWheel.GetTileByIndex(0);

        //记录结果
        SetTileType(hitTile.GetTileType());
        // On a non-ball result the sub wheel stays visible, but the tile type still records that
        // result for OnSubWheelMoveEnd listeners.
        if (hitTile.GetTileType() == GetBallTypeID())
        {
            OnSubWheelHitBall();
        }

        if (OnSubWheelMoveEnd != null)
        {
            OnSubWheelMoveEnd(hitTile);
        }
    }
}

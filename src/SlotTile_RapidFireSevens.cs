/*
 * Renders one reel tile and its highlight effects. The selection and anticipation flashes are
 * coroutines built on LoopFlashImage, which moves an Image's colour along GrayFlashCurve over
 * repeated loops. Their handles are kept so that a restart or a stop can cancel the running flash.
 * ShowChoice pulses the win highlight and greys the symbol together, StopShowChoice undoes both,
 * and the expect-win pair does the same for the anticipation overlay. The move methods place the
 * tile at slot offsets measured in tile heights, either at once or through TweenMove.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class SlotTile_RapidFireSevens : SlotTileBase 
{
	private Coroutine _FlashGrayConroutine = null;   
    /// <summary>
    /// Target of the symbol's grey flash, which dims a white symbol to 20% brightness.
    /// </summary>
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// White at zero alpha, so the anticipation overlay fades in from invisible to fully opaque.
    /// </summary>
    private Color OriHighlightColor = new Color(1f,1f,1f,0f);
    private Color OriWinHighlightColor;
    private Coroutine _WinHighlightCoroutine = null;
    private Coroutine _ExpectWinHighlightCoroutine = null;
    public ImageAnimator BonusEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;

    public AnimationCurve GrayFlashCurve; 
    protected override void Awake()
    {
        base.Awake();
        // Captured once, so the win highlight always fades from its starting colour even after a
        // flash has changed HighLight.color.
        OriWinHighlightColor = HighLight.color;
    }

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Draws the tile's bounds as a red rectangle in the Scene view every frame, using the
		// inherited half extents.
		Vector3 lt = this.transform.TransformPoint(new Vector3(-_halfWidth,_halfHeight,0));
        Vector3 rt =this.transform.TransformPoint( new Vector3(_halfWidth,_halfHeight,0));
        Vector3 lb =this.transform.TransformPoint( new Vector3(-_halfWidth,-_halfHeight,0));
        Vector3 rb =this.transform.TransformPoint( new Vector3(_halfWidth,-_halfHeight,0));
        Debug.DrawLine(lt, rt, Color.red);
        Debug.DrawLine(rt,rb,Color.red);
        Debug.DrawLine(lb,rb, Color.red);
        Debug.DrawLine(lt, lb, Color.red);
	}

    public float GetShapeHeight()
    {
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }


	public void ShowChoice(float t,int loopLimit)
	{
		// Blank tiles never flash.
		if(_type==Globals.Instance.GetCurBlankItemId())
		{
			return;
		}

        HighLight.gameObject.SetActive(true);
       // Stopping the previous coroutine first keeps two flashes from writing the same colour each
       // frame.
       if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
        }
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));
        if (_FlashGrayConroutine != null)
		{
			StopCoroutine(_FlashGrayConroutine);
		}
		_FlashGrayConroutine = StartCoroutine(GrayFlashTile(t,loopLimit));

	}
	
	public void StopShowChoice()
	{
        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
            _WinHighlightCoroutine = null;
        }
       
        if(_FlashGrayConroutine != null)
		{
			StopCoroutine(_FlashGrayConroutine);
			_FlashGrayConroutine = null;
		}
        // Restores the symbol to full white, because a stopped grey flash can leave it mid-fade.
        ShapeImage.color = Color.white;
		if(HighLight)
		{
            HighLight.gameObject.SetActive(false);
		}
	}

    public void ShowExpectWinEffect()
    {
        // Repeated calls while a flash runs do nothing, so the overlay never gets two coroutines.
        if (null == _ExpectWinHighlightCoroutine)
        {
            ExpectWinHighlight.gameObject.SetActive(true);
_ExpectWinHighlightCoroutine = StartCoroutine(ExpectWinHighlightFlashTile());
        }
    }

    public void StopExpectWinEffect()
    {
        if (_ExpectWinHighlightCoroutine != null)
        {
            StopCoroutine(_ExpectWinHighlightCoroutine);
            _ExpectWinHighlightCoroutine = null;
        }
        if (ExpectWinHighlight)
        {
            ExpectWinHighlight.gameObject.SetActive(false);
        }
    }

	IEnumerator GrayFlashTile(float time, int loopLimit)               
	{
		Color srcColor = Color.white;
		Color dstColor = _FlashGrayColor;
        return LoopFlashImage(ShapeImage, srcColor, dstColor, loopLimit, time, GrayFlashCurve);
	}

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)     
    {
        Color srcColor = OriWinHighlightColor;
        Color dstColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0.0f);
        // Fades HighLight from its original colour to transparent, then hides it after loopLimit
        // loops because bDisableWhenEnd is true.
        return LoopFlashImage(HighLight, srcColor, dstColor, loopLimit, time, GrayFlashCurve, true, false);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color srcColor = OriHighlightColor;
        Color dstColor = new Color(srcColor.r, srcColor.g, srcColor.b, 1.0f);
        // A loopLimit of 0 makes this flash loop forever, so only StopExpectWinEffect ends it.
        return LoopFlashImage(ExpectWinHighlight, srcColor, dstColor, 0, 1.0f, GrayFlashCurve);   
    }

	IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)  
	{
		// Each frame adds deltaTime and evaluates the curve at the elapsed fraction of one loop.
		// When a loop completes, the colour snaps back to srcColor and the count rises. For
		// example, oneLoopTime 0.5 and loopLimit 3 end after about 1.5 s with the image at
		// srcColor. bInverse swaps the two colours.
		float curFlashPassTime = 0f;
		Color srcColor = bInverse? targetColor : oriColor;
		Color dstColor = bInverse? oriColor : targetColor;
		int loopCount = 0;
		while(true)
		{
            curFlashPassTime += Time.deltaTime;
            if(curFlashPassTime < oneLoopTime)
			{
                float t = animCurve.Evaluate(curFlashPassTime / oneLoopTime); 
                image.color = Color.Lerp(srcColor, dstColor, t);
			}
			else
			{
				curFlashPassTime = 0f;
				image.color = srcColor;
				loopCount++;
			}
            
			if(loopLimit > 0 && loopCount >= loopLimit)
			{
				if(bDisableWhenEnd)
				{
                    image.gameObject.SetActive(false);
				}
				break;
			}
            yield return null;
		}
		yield return null;
	}

	public void MoveTo(int seq,bool bIsHalfOffset)
	{
		// For example, seq 2 with the half offset places the tile 2.5 heights below the wheel
		// origin.
		float h = seq * _height + (bIsHalfOffset? _halfHeight:0.0f);
        tf.localPosition = Vector3.down * h;
	}

	public override void  MoveToTop()
	{
        float h = _height;
        // Negating Vector3.down puts the tile one height above the origin; RollCells uses this to
        // re-enter a wrapped tile at the top.
        tf.localPosition = -Vector3.down * h;
    }

	public override void TweenMoveTo(int seq, Ease easeType, float fTime,bool isLastTileMove = false)
	{
		// Slots are spaced half a height apart: seq 0 lands half a height above the origin, seq 1
		// on it, and seq 3 one height below.
		float h = seq * _halfHeight - _halfHeight;
        TweenMove(tf,tf.localPosition,Vector3.down * h, easeType,fTime, isLastTileMove);
	}

    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    public void ShowBonusEffect(bool bShow)
    {
        BonusEffects.gameObject.SetActive(bShow);
    }

}

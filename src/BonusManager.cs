/*
 * Runs a pick-or-continue bonus round inside a sliding window. Init slides the window in, flashes
 * the dollar images, then reveals the symbols of bonus entry 0. Each reveal lights the matching
 * dollar images one by one. It then either ends the round (entry 3) or shows the offer value and
 * waits for a button. Take Offer ends the round with the current entry's chips, while Try Again
 * moves _curGuessIndex on and reveals the next entry. The steps are chained through DOTween
 * callbacks and coroutine delays rather than Update, and _canChoose gates the buttons so a click
 * counts only while both buttons flash.
 */
using Assets.Casino.Scripts.Model;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BonusManager:MonoBehaviour
{
	/// <summary>
	/// Callback signature used by OnBonusOver; it receives the chips of the entry the round ended
	/// on.
	/// </summary>
	public delegate void BonusOverMethod(long winChips);

	public GameObject MaskBG;
	public Transform Window;
	public Image[] DollarImages;
	public Button TakeOfferBtn;
	public Button TryAgainBtn;
	public GameObject Title;
	public GameObject OfferGroup;
	public GameObject WinChipsGroup;
	public AnimationCurve GrayFlashCurve;
	public TextMeshProUGUI CurOfferText;
	public TextMeshProUGUI OfferLeftText;
	public TextMeshProUGUI TipsText;
	public TextMeshProUGUI WinChipsText;

	public AudioClip ButtonAC;
	public AudioClip TransitionAC;
	public AudioClip DrumAC;
	public AudioClip[] RevealACArray;
	public AudioClip WaitForPickAC;
	public AudioClip WinAC;

	public BonusOverMethod OnBonusOver;

	/// <summary>
	/// Maps a symbol name, including the "-1" name TransDollarData gives repeats, to an index into
	/// DollarImages. It is filled in Start, so Start must run before any reveal.
	/// </summary>
	private Dictionary<String, int> DollarsMap = new Dictionary<String, int>();
	/// <summary>
	/// Tip headings: slot 0 shows during the intro, and slot index+1 shows while bonus entry index
	/// is revealed.
	/// </summary>
	private String[] _offerTipsMsg = new string[5];
	private List<TopDollarBonus> _bonusDatas;
	/// <summary>
	/// Index of the bonus entry being revealed. It runs 0 to 3, and entry 3 ends the round without
	/// an offer.
	/// </summary>
	private int _curGuessIndex;
	private const int MAX_GUESS_NUM = 4;
	/// <summary>
	/// True only while the offer buttons flash; both click handlers ignore input otherwise.
	/// </summary>
	private bool _canChoose;
	/// <summary>
	/// Local position of the window when off screen; Init starts it here and BonusOver slides it
	/// back.
	/// </summary>
	private Vector3 _hidePos = new Vector3(0, 640, 0);
	private Coroutine _takeOfferBtnFlashCorut = null;
	private Coroutine _tryAgainBtnFlashCorut = null;
	private Image _takeOfferBtnImg;
	private Image _tryAgainBtnImg;
	private int _curOfferNum;
	private int _curOfferLeft;
	private long _winChips;

	void Start()
	{
		DollarsMap.Add("2x", 0);
		DollarsMap.Add("2x-1", 1);
		DollarsMap.Add("5", 2);
		DollarsMap.Add("5-1", 3);
		DollarsMap.Add("10", 4);
		DollarsMap.Add("10-1", 5);
		DollarsMap.Add("20", 6);
		DollarsMap.Add("20-1", 7);
		DollarsMap.Add("50", 8);
		DollarsMap.Add("50-1", 9);
		DollarsMap.Add("100", 10);
		DollarsMap.Add("1000", 11);


		_takeOfferBtnImg = TakeOfferBtn.GetComponent<Image>();
		_tryAgainBtnImg = TryAgainBtn.GetComponent<Image>();


		_offerTipsMsg[0] = "EXTRA OFFER";
		_offerTipsMsg[1] = "FIRST OFFER";
		_offerTipsMsg[2] = "SECOND OFFER";
		_offerTipsMsg[3] = "THIRD OFFER";
		_offerTipsMsg[4] = "FINAL OFFER";

	}

	public void SetBonusData(List<TopDollarBonus> bonus)
	{
		_bonusDatas = bonus;
	}

	/// <summary>
	/// Renames repeats so each occurrence maps to its own image: ["5","5","10"] becomes
	/// ["5","5-1","10"]. A third "5" also becomes "5-1", because only the bare name is checked.
	/// </summary>
	public List<String> TransDollarData(List<string> dollarList)
	{
		List<String> newDollarList = new List<string>();
		foreach (string symbol in dollarList)
		{
			if (newDollarList.Contains(symbol))
			{
				newDollarList.Add(symbol + "-1");
			} else
			{
				newDollarList.Add(symbol);

			}
		}

		return newDollarList;
	}

	/// <summary>
	/// Needs Start to have run, and needs bonus to hold an entry for every index reached, up to 3.
	/// The window slides in over 1s and the images flash for 3s. Entry 0 is revealed 0.2s after the
	/// flash ends.
	/// </summary>
	public void Init(List<TopDollarBonus> bonus)
	{
		SetBonusData(bonus);
		_curGuessIndex = 0;
		_canChoose = false;
		Window.localPosition = _hidePos;
		Window.gameObject.SetActive(true);
		MaskBG.SetActive(true);
		SetTipsMsg(_offerTipsMsg[0]);
		AudioManager.Instance.PlaySoundEffect(TransitionAC);
		Window.DOLocalMoveY(0, 1).OnComplete(() =>
		{

			Title.transform.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.5f, 10, 1);
			// Buttons stay gray, and _canChoose stays false, until the first offer is shown.
			_takeOfferBtnImg.color = Color.gray;
			_tryAgainBtnImg.color = Color.gray;
			SetAllDollarColor(Color.gray);

			float flashTimer = 3;
			FlashDollar(flashTimer);

			StartDelayAction(flashTimer + 0.2f, () =>
			{
				AudioManager.Instance.StopSoundEffect(TransitionAC);
				StartLightDollar(_curGuessIndex);

			});
		});
	}

	void SetTipsMsg(string msg)
	{
		HideOfferData();
		HideWinChips();
		TipsText.gameObject.SetActive(true);
		TipsText.text = msg;
	}

	void SetAllDollarColor(Color color, float time = 0)
	{
		foreach (Image img in DollarImages)
		{
			if (time == 0)
			{
				img.color = color;
			} else
			{
				img.DOColor(color, time);
			}
		}
	}

	void FlashDollar(float totalTime)
	{
		float dollarTimeGap = 0.2f;
		float flashTime = 0.5f;
		for (int i = 0; i < DollarImages.Length; i++)
		{
			// Integer division pairs the images so both of a pair start together. With totalTime
			// 3, image 5 waits 2*0.2=0.4s and flashes (int)(2.6/0.5)=5 times, so every image ends
			// near the 3s mark.
			float delayTime = (i / 2) * dollarTimeGap;
			int times = (int)((totalTime - delayTime) / flashTime);
			Image img = DollarImages[i];
			// img and times are declared inside the loop, so each delayed lambda captures its own
			// values.
			StartDelayAction(delayTime, () =>
		{
			StartCoroutine(LoopFlashImage(img, Color.gray, Color.white, times, flashTime, GrayFlashCurve));
		});

		}
	}

	/// <summary>
	/// Sets all images white, fades them to gray between 0.5s and 1s, then reveals entry index at
	/// 1s.
	/// </summary>
	void StartLightDollar(int index)
	{
		SetAllDollarColor(Color.white);
		StartDelayAction(0.5f, () =>
		{
			SetAllDollarColor(Color.gray, 0.5f);
		});
		StartDelayAction(1f, () =>
		{
			LightDollarByIndex(index);
		});
	}

	TopDollarBonus GetBonusByIndx(int index)
	{
		return _bonusDatas[index];
	}

	void LightDollarByIndex(int index)
	{
		TopDollarBonus tdb = GetBonusByIndx(index);
		List<String> curLightDollars = TransDollarData(tdb.symbols);
		HideOfferData();
		// index+1 picks FIRST through FINAL OFFER for entries 0 to 3.
		SetTipsMsg(_offerTipsMsg[index + 1]);

		AudioManager.Instance.PlaySoundEffect(DrumAC);


		StartDelayAction(2, () =>
		{
			float showOneTime = 0.5f;

			for (int i = 0; i < curLightDollars.Count; i++)
			{
				String symbol = curLightDollars[i];
				if (!DollarsMap.ContainsKey(symbol))
				{
					Debug.LogError("Can't find symbol:" + symbol);
				}
				int idx = DollarsMap[symbol];
				// Map index 0 is the "2x" image; it is replaced by a random choice of image 0 or
				// 1.
				if (idx == 0) { idx = UnityEngine.Random.Range(0, 2); }
				// Copies i because a for-loop variable is shared by all iterations, and this
				// lambda runs after the loop has finished.
				int revealOrder = i;
				StartDelayAction(i * showOneTime, () =>
			{
				int revealSoundIdx = revealOrder;
				// Clamps the clip index so reveals beyond the clip count repeat the last clip.
				if (revealSoundIdx >= RevealACArray.Length) { revealSoundIdx = RevealACArray.Length - 1; }
				AudioManager.Instance.PlaySoundEffect(RevealACArray[revealSoundIdx]);
				DollarImages[idx].DOColor(Color.white, showOneTime);
			});
			}


			// The decision waits until the last symbol's delay has fired: four symbols give 2s.
			float allShowTime = showOneTime * curLightDollars.Count;
			StartDelayAction(allShowTime, () =>
		{
			if (index == 3)
			{
				BonusOver(tdb.chips);
			} else
			{
				// Offers left counts the remaining entries: index 0 leaves 4-0-1=3. The offer
				// value uses the raw symbols, not the renamed ones, so int.Parse sees plain names.
				OneBonusEnd(getOfferNum(tdb.symbols), MAX_GUESS_NUM - index - 1);
			}
		});


		});
	}

	/// <summary>
	/// Sums the numeric symbols and doubles the sum once per "2x". ["2x","5","10"] gives 15*2=30,
	/// ["2x","2x","20"] gives 80, and an empty list gives 0.
	/// </summary>
	int getOfferNum(List<String> symbols)
	{
		int mulitNum = 1;

		int addNum = 0;
		foreach (String symbol in symbols)
		{
			if (symbol.Equals("2x"))
			{
				mulitNum = mulitNum * 2;
			} else
			{
				addNum += int.Parse(symbol);
			}
		}

		addNum = addNum * mulitNum;

		return addNum;
	}

	void FlashButtons()
	{
		float flashTime = 0.5f;

		// A loop limit of -1 keeps the flash running until StopFlashButtons stops it.
		_takeOfferBtnFlashCorut = StartCoroutine(LoopFlashImage(_takeOfferBtnImg, Color.white, Color.gray, -1, flashTime, GrayFlashCurve, false, false));

		// The second button starts half a cycle later so the two alternate, and choosing opens
		// only at that point.
		StartDelayAction(flashTime / 2, () =>
		{
			_tryAgainBtnFlashCorut = StartCoroutine(LoopFlashImage(_tryAgainBtnImg, Color.white, Color.gray, -1, flashTime, GrayFlashCurve, false, false));
			_canChoose = true;

		});
	}

	void StopFlashButtons()
	{
		if (_takeOfferBtnFlashCorut != null)
		{
			StopCoroutine(_takeOfferBtnFlashCorut);
		}
		if (_tryAgainBtnFlashCorut != null)
		{
			StopCoroutine(_tryAgainBtnFlashCorut);
		}
	}

	/// <summary>
	/// Each cycle lerps from src to dst along the curve over oneLoopTime, then snaps back to src
	/// and counts a loop. A loopLimit of 0 or below never breaks, so the caller must stop the
	/// coroutine. bInverse swaps the direction.
	/// </summary>
	IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, Boolean bDisableWhenEnd = false, bool bInverse = false)
	{
		var curFlashPassTime = 0f;
		Color srcColor = bInverse ? targetColor : oriColor;
		Color dstColor = bInverse ? oriColor : targetColor;
		int loopCount = 0;
		while (true)
		{
			curFlashPassTime += Time.deltaTime;

			if (curFlashPassTime < oneLoopTime)
			{
				var factor = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
				image.color = Color.Lerp(srcColor, dstColor, factor);
			} else
			{
				curFlashPassTime = 0;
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

	public void StartDelayAction(float dTime, Action callback)
	{
		StartCoroutine(DelayAction(dTime, callback));
	}

	void ShowOfferData(int offerNum, int offerLeft)
	{
		HideTipsText();
		HideWinChips();
		OfferGroup.SetActive(true);
		CurOfferText.text = "x" + offerNum;
		OfferLeftText.text = offerLeft + "";
	}

	void HideOfferData()
	{
		OfferGroup.SetActive(false);
	}

	void HideWinChips()
	{
		WinChipsGroup.SetActive(false);
	}

	void ShowWinChips(long winChips)
	{
		HideTipsText();
		HideOfferData();
		WinChipsGroup.SetActive(true);
		WinChipsText.text = winChips + "";
	}

	void HideTipsText()
	{
		TipsText.gameObject.SetActive(false);
	}

	public IEnumerator DelayAction(float dTime, Action callback)
	{
		yield return new UnityEngine.WaitForSeconds(dTime);
		callback();
	}

	void Update()
	{

	}

	public void OnTakeOfferBtnClicked()
	{
		if (_canChoose)
		{
			AudioManager.Instance.StopSoundEffect(WaitForPickAC);
			AudioManager.Instance.PlaySoundEffect(ButtonAC);
			StopFlashButtons();
			_takeOfferBtnImg.color = Color.white;
			_tryAgainBtnImg.color = Color.gray;
			// Pays the chips of the entry just shown.
			TopDollarBonus tdb = GetBonusByIndx(_curGuessIndex);
			BonusOver(tdb.chips);
			_canChoose = false;
		}
	}

	public void OnTryAgainBtnClicked()
	{
		if (_canChoose)
		{
			AudioManager.Instance.StopSoundEffect(WaitForPickAC);
			AudioManager.Instance.PlaySoundEffect(ButtonAC);
			StopFlashButtons();
			_takeOfferBtnImg.color = Color.gray;
			_tryAgainBtnImg.color = Color.white;
			// Try Again is only offered after entries 0 to 2, so this reaches at most 3, and that
			// reveal ends the round.
			_curGuessIndex++;
			StartLightDollar(_curGuessIndex);
			_canChoose = false;
		}
	}

	void OneBonusEnd(int curOfferNum, int offerLeft)
	{
		_curOfferLeft = curOfferNum;
		_curOfferLeft = offerLeft;
		ShowOfferData(curOfferNum, offerLeft);
		AudioManager.Instance.PlaySoundEffect(WaitForPickAC, true);
		FlashButtons();
	}

	/// <summary>
	/// Shows the chips for 2s, hides the mask, then slides the window up over 0.5s. OnBonusOver is
	/// invoked only after the slide, so listeners see the window already gone.
	/// </summary>
	void BonusOver(long winChips)
	{
		ShowWinChips(winChips);
		AudioManager.Instance.PlaySoundEffect(WinAC);

		StartDelayAction(2f, () =>
		{
			MaskBG.SetActive(false);
			Window.DOLocalMove(_hidePos, 0.5f).OnComplete(() =>
			{
				if (OnBonusOver != null)
				{
					OnBonusOver(winChips);
				}
			});
		});
	}
}

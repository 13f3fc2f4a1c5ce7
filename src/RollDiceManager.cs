/*
 * Runs a bonus dice sequence of timed rounds. Init takes one FireRollDiceResult per round and a
 * bet, shows the board and UI, and plays a round banner before enabling the roll button. Each
 * RollDice spawns two pooled dice from the current result and shows the hit effect for their sum.
 * OnOnceDiceRollEnd then adds odd × bet to TotalBonusNum and advances CurRound. Holding the roll
 * button switches to auto mode, where each round rolls itself once the button re-enables. After
 * the last result, BonusOver pools the dice, counts up the win and finally raises OnBonusOver;
 * Timer.Register delays set the pace of every step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Assets.Casino.Scripts.Model;
using StarUtil;
using System;

public class RollDiceManager : MonoBehaviour {

	public GameObject DicePrfb;
    public GameObject BoardObj;
    public GameObject RollDiceCanvas;
    public GameObject UIConent;
    public Transform StartPos;

   
    public GameObject RoundNumObj;
    public GameObject PostfixObj;
    public GameObject RollObj;

    public Animator RoundAnimator;
    public Sprite[] PostfixSprs;
    public ImageAnimator[] HitBonusAnims;
    public ImageAnimator FrameEffect;
    public TextMeshProUGUI TotalBonusText;
    public Text RoundText;
    public Image SevenOutImg;
    
    public GameObject HitBonusGroup;
    public TextMeshProUGUI HitBonusText;
   
    public GameObject WinChipsGroup;
    public TextMeshProUGUI WinChipsText;

    public Button NormalRollBtn;
    public Button AutoRollBtn;
    public Camera UICamera;
    //dicenum to index
    List<GameObject> _curDiceObjs = new List<GameObject>();
    /// <summary>
    /// Maps a dice sum (2–12) to a slot in HitBonusAnims. It is filled in Start so that sums the
    /// same distance from 7 share a slot; entries 0 and 1 are never read.
    /// </summary>
    int[] _diceNumToIndex = new int[13];
    /// <summary>
    /// Overwritten by Init; multiplies each round's odd to give that round's bonus.
    /// </summary>
    long _curBetNum = 1000;
    /// <summary>
    /// Gate checked by RollDice, so manual and auto rolls are both blocked while it is false.
    /// </summary>
    bool _canRollButtonClick = true;
    /// <summary>
    /// Seconds the roll-once button must stay down before Update switches to auto roll.
    /// </summary>
    float HoldToAutoRollTime = 1f;
   
    public GameObject FlyObjPreb;
    /// <summary>
    /// Burst images that are still live, so ClearFlyObjs can stop and pool them.
    /// </summary>
    List<GameObject> FlyObjs = new List<GameObject>();

    public AudioClip RollAntiAC;
    public AudioClip CoinWinAC;
    public AudioClip DiceAC;
    public AudioClip StartClickAC;
    public AudioClip BGMusic;
    public AudioClip[] RollNumAC;

    /// <summary>
    /// Euler angles indexed by die value minus one; the settled die body is rotated to them.
    /// </summary>
    Vector3[] OriginalRot;

    Timer _DelayShowResultTimer;

    Image _postfixImg;

    int _curRound;
    /// <summary>
    /// Assigning also refreshes the round UI, so _postfixImg must be set in Start first. Rounds 0–2
    /// use their own postfix sprite and every later round uses index 3, so PostfixSprs needs at
    /// least four entries. RoundText shows round + 1.
    /// </summary>
    public int CurRound
    {
        get { return _curRound; }
        set
        {
            _curRound = value;
            if (_curRound < 3)
            {
                _postfixImg.sprite = PostfixSprs[_curRound];
            }
            else
            {
                _postfixImg.sprite = PostfixSprs[3];
            }
            RoundText.text=(_curRound + 1)+"";
        }
    }

    int _curTotalDiceNum;
    long _totalBonusNum;
    /// <summary>
    /// Each assignment starts a 0.5 s count-up of TotalBonusText to the new value, formatted with
    /// thousands separators.
    /// </summary>
    public long TotalBonusNum
    {
        get
        {
            return _totalBonusNum;
        }
        set
        {
            _totalBonusNum = value;
            NumberCounterForTM.Instance.SetTextCountTo(TotalBonusText, _totalBonusNum, 0.5f,"#,##0");
        }
    }

    /// <summary>
    /// One entry per round; its Count sets how many rounds are played.
    /// </summary>
    List<FireRollDiceResult> _curDiceResults;
    
    bool _isAutoRoll;
    /// <summary>
    /// Shows only one of the two buttons. In auto mode the visible AutoRollBtn serves to leave auto
    /// mode (see OnAutoRollButtonReleased).
    /// </summary>
    public bool IsAutoRoll
    {
        get
        {
            return _isAutoRoll;
        }
        set
        {
            _isAutoRoll = value;
           if(_isAutoRoll)
            {
                NormalRollBtn.gameObject.SetActive(false);
                AutoRollBtn.gameObject.SetActive(true);
            }
            else
            {
                NormalRollBtn.gameObject.SetActive(true);
                AutoRollBtn.gameObject.SetActive(false);
            }
        }
    }

    // Use this for initialization
    void Start () {
        OriginalRot = new Vector3[6];
        OriginalRot[0] = new Vector3(-90, 0, 90);
        OriginalRot[1] = new Vector3(0, 0, -180);
        OriginalRot[2] = new Vector3(0, 0, -90);
        OriginalRot[3] = new Vector3(0, 0, 90);
        OriginalRot[4] = new Vector3(0, 0, 0);
        OriginalRot[5] = new Vector3(90, 0, 0);
        

        // Fills the sum-to-slot table. For i = 3 the index is 1, so sums 3 and 11 both use slot 1;
        // sums 6 and 8 end in slot 4.
        for (int i = 2; i < 7; i++)
        {
            int index = i - 2;
            _diceNumToIndex[i] = index;
            _diceNumToIndex[14 - i] = index;
        }
        // Seven is the only sum without a partner and gets its own slot, 5.
        _diceNumToIndex[7] = 5;

        _postfixImg = PostfixObj.GetComponent<Image>();
        _curDiceObjs.Clear();
        // Saves the text's starting position so each hit can put it back before it flies off
        // again.
        _oriHitBonusWinTextPos = HitBonusText.GetComponent<RectTransform>().anchoredPosition;
        HideDiceHitEffect();
        // The game starts hidden and stays hidden until Init calls Show.
        Hide();
 
	}

    List<FireRollDiceResult> TestData()
    {
        List<FireRollDiceResult> results = new List<FireRollDiceResult>();
        FireRollDiceResult data = null;
        for (int i = 0; i < 3; i++)
        {
            data = new FireRollDiceResult();
            data.dice1 = UnityEngine.Random.Range(0, 6) + 1 + "";
            data.dice2 = UnityEngine.Random.Range(0, 6) + 1 + "";
            data.odd = UnityEngine.Random.Range(1, 30);
            results.Add(data);
        }
        data = new FireRollDiceResult();
        data.dice1 = "3";
        data.dice2 = "4";
        data.odd = 30;
        results.Add(data);

        return results;
    }

    /// <summary>
    /// Resets per-run state and shows the board. The button is enabled only after nested delays:
    /// 1.5 s to the round-0 banner, 2 s to RoundOut and 0.8 s more, so about 4.3 s after the call.
    /// </summary>
    public void Init(List<FireRollDiceResult> diceResults, long betNum)
    {

        _curDiceResults = diceResults;
        _curBetNum = betNum;
        TotalBonusNum = 0;
        SevenOutImg.gameObject.SetActive(false);
        WinChipsGroup.SetActive(false);
        // Clears press flags left over from an earlier run, so a hold from before cannot start a
        // roll or auto mode.
        _isRollOnceButtonPressed = false;
        _isAutoRollButtonPressed = false;
        IsAutoRoll = false;
        Show();
        ShowRollRound(false);
        SetButtonEnable(false);
        Timer.Register(1.5f, () =>
        {
            CurRound = 0;
            ShowRollRound(true);
            UtilityFunctions.ShowImageEffect(FrameEffect, true);
            Timer.Register(2f, () =>
            {
                RoundOut();
                Timer.Register(0.8f, () =>
                {
                    SetButtonEnable(true); },
                 null, false);

            }, null, false);

        },
        null,
        false);
    }

    public void Show()
    {
        // The board starts at world z = 19 and slides to local zero over 1 s. The UI content drops
        // in from one screen height above.
        BoardObj.transform.position = new Vector3(0,0, 19);
        BoardObj.SetActive(true);
        BoardObj.transform.DOLocalMove(Vector3.zero, 1);
        UIConent.GetComponent<RectTransform>().localPosition = new Vector3(0,Screen.height,0);
        UIConent.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 0, 0), 1);
        RollDiceCanvas.SetActive(true);
        AudioManager.Instance.PlaySoundEffect(BGMusic, true);
    }
    public void Hide()
    {
        BoardObj.SetActive(false);
        RollDiceCanvas.SetActive(false);
        AudioManager.Instance.StopSoundEffect(BGMusic);
    }
    void SetButtonEnable(bool enable)
    {
        _canRollButtonClick = enable;
        NormalRollBtn.interactable =enable;
    }

    bool _isRollOnceButtonPressed;
    bool _isAutoRollButtonPressed;
    float _curRollOnceButtonPressedTime;

    // Update is called once per frame
    void Update () {

        // Counts how long roll-once is held. Once it reaches HoldToAutoRollTime outside auto mode,
        // auto roll starts and one roll happens at once. Clearing the press flag stops the later
        // release from rolling a second time.
        if (_isRollOnceButtonPressed)
        {
            _curRollOnceButtonPressedTime += Time.deltaTime;

            if (!IsAutoRoll)
            {
                if (_curRollOnceButtonPressedTime >= HoldToAutoRollTime)
                {
                    IsAutoRoll = true;
                    _isRollOnceButtonPressed = false;
                    RollDice();
                }
            }
        }
	}

    Vector2 _oriHitBonusWinTextPos;
    void ShowDiceHitEffect(int diceNum)
    {
        // diceNum must be 2–12: it picks the slot and the clip RollNumAC[diceNum - 2], so 11 clips
        // are needed. CurRound is still the rolling round here, because the increment comes at 3.5
        // s, after this call at 1.9 s.
        int index = _diceNumToIndex[diceNum];
        ImageAnimator diceAnim = HitBonusAnims[index];
        UtilityFunctions.ShowImageEffect(diceAnim, true);

        AudioManager.Instance.PlaySoundEffect(RollNumAC[diceNum - 2], false);

        RectTransform hitBonusTrans = HitBonusText.GetComponent<RectTransform>();

        HitBonusText.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        HitBonusText.transform.DOScale(Vector3.one, 0.5f);
        HitBonusText.gameObject.SetActive(true);

        // For example, odd 5 with a bet of 1000 shows 5000.
        long bonus = _curDiceResults[CurRound].odd* _curBetNum;
        HitBonusText.text = bonus + "";

        Vector2 hitBonusParentPos = diceAnim.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        hitBonusTrans.anchoredPosition = _oriHitBonusWinTextPos;
        AudioManager.Instance.PlaySoundEffect(CoinWinAC, false);
        // Ten images spread over a 250-wide strip rise 80–130 above the text, then fly to the hit
        // slot's parent.
        GenerateBurstImage(
            hitBonusTrans.anchoredPosition,
            250, 80, 130,
            hitBonusParentPos,
            10);
        // After 0.8 s the text shrinks away while moving onto the same slot the burst flies to.
        Timer.Register(0.8f, () =>
        {
            HitBonusText.transform.DOScale(Vector3.zero, 0.5f);
            hitBonusTrans.DOAnchorPos(hitBonusParentPos, 0.5f);
           
        },null,false);
    }

    void HideDiceHitEffect()
    {
        UtilityFunctions.ShowImagesEffect(HitBonusAnims, false);
      
    }

    void ShowRollRound(bool enable)
    {   
        // Passing false also clears RoundOut, so the next banner can play its entry again.
        RoundNumObj.SetActive(enable);
        PostfixObj.SetActive(enable);
        RollObj.SetActive(enable);
       

        if (enable)
        {
            RoundAnimator.SetBool("NextRound",true);
        }
        else
        {
            RoundAnimator.SetBool("NextRound", false);
            RoundAnimator.SetBool("RoundOut", false);
        }
    }
    void RoundOut()
    {
        RoundAnimator.SetBool("RoundOut", true);
        RoundAnimator.SetBool("NextRound", false);
    }

    #region Button callback

    /// <summary>
    /// Starts the hold timer that Update checks; releasing before it runs out gives a single roll.
    /// </summary>
    public void OnRollOnceButtonPressed()
    {
        _isRollOnceButtonPressed = true;
        _curRollOnceButtonPressedTime = 0;
       
    }
    public void OnRollOnceButtonReleased()
    {
        // The flag is still set only if the hold did not already start auto mode.
        if (_isRollOnceButtonPressed)
        {
            RollDice();
            _isRollOnceButtonPressed = false;
            AudioManager.Instance.PlaySoundEffect(StartClickAC, false);
        }
    }

    public void OnAutoRollButtonPressed()
    {
        _isAutoRollButtonPressed = true;
    }
    public void OnAutoRollButtonReleased()
    {
        // Leaves auto mode; the next round then waits for a manual roll. The press flag makes sure
        // only a press that started on this button counts.
        if (_isAutoRollButtonPressed)
        {
            IsAutoRoll = false;
            AudioManager.Instance.PlaySoundEffect(StartClickAC, false);
        }
        _isAutoRollButtonPressed = false;
    }
    #endregion

    /// <summary>
    /// Does nothing while the button gate is closed or when every result has been played. The first
    /// die goes on the left and the second on the right. The dice are parsed with int.Parse, so a
    /// non-numeric result throws. Timeline: frame effect off at 1 s, dice settle at 1.8 s, hit
    /// effect at 1.9 s, round end at 3.5 s.
    /// </summary>
    public void RollDice()
    {
        if (!_canRollButtonClick)
            return;
        if (_curRound >= _curDiceResults.Count)
            return;
      
        HideDiceHitEffect();
        ShowRollRound(false);
        UtilityFunctions.ShowImageEffect(FrameEffect, true);

        AudioManager.Instance.PlaySoundEffect(RollAntiAC, false);
        AudioManager.Instance.PlaySoundEffect(DiceAC, false);

        FireRollDiceResult roundResult = _curDiceResults[_curRound];

        _curTotalDiceNum = 0;
        int dice1 = int.Parse(roundResult.dice1);
        _curTotalDiceNum += dice1;
        RollDiceController rdc1 = GenerateRollDice(dice1,0);


        int dice2 = int.Parse(roundResult.dice2);
        _curTotalDiceNum += dice2;
        RollDiceController rdc2 = GenerateRollDice(dice2,1);

        SetButtonEnable(false);

        // Dice collect across all rounds and stay on the board until BonusOver pools them.
        _curDiceObjs.Add(rdc1.gameObject);
        _curDiceObjs.Add(rdc2.gameObject);

        // Fire shows from the eleventh roll onward (round index 10).
        if (_curRound >= 10)
        {
            rdc1.StartFire();
            rdc2.StartFire();
        }
        else
        {
            rdc1.StopFire();
            rdc2.StopFire();
        }

        Timer.Register(1f, () =>
        {
            UtilityFunctions.ShowImageEffect(FrameEffect, false);
        },
        null, false);


        Timer.Register(1.9f, () =>
        {
            // The sum is read when the timer fires; nothing changes it between the roll and 1.9 s.
            ShowDiceHitEffect(_curTotalDiceNum);
        },
        null, false);

        Timer.Register(3.5f, () =>
        {
            
            OnOnceDiceRollEnd();
        },
        null, false);

        
    }
    /// <summary>
    /// Spawns a pooled die under this object and starts its animation. At 1.8 s it stops the die
    /// and turns the body to show num, which must be 1–6. It then shrinks the body and moves it
    /// into a grid of five columns 2.7 apart and rows 1.3 apart. For example, round 7 with index 1
    /// gives x = StartPos.x + 2·2.7 + 1.2 = +6.6 and z = StartPos.z + 1.3.
    /// </summary>
    RollDiceController GenerateRollDice(int num, int index)
    {
        GameObject go = GameObjectPoolManager.Spawn(DicePrfb);
        go.transform.SetParent(this.gameObject.transform);


        RollDiceController rdc = go.GetComponent<RollDiceController>();
        rdc.Init(num, index==0);
        rdc.SetToDefaultLayer();

        Timer.Register(1.8f, () =>
        {
            rdc.SetToUILayer();
            rdc.StopAnim();
            rdc.StopFire();
            rdc.Body.transform.DORotate(OriginalRot[num-1], 0.5f);

            Vector3 curPos = rdc.Body.transform.position;

           
            rdc.Body.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.8f).SetDelay(0.5f);
            rdc.Body.transform.DOMove(new Vector3(StartPos.position.x + (_curRound % 5) * 2.7f+ index * 1.2f, curPos.y,
                StartPos.position.z + (_curRound / 5) * 1.3f), 1f).SetDelay(0.5f);


        },
        null, false);
        return rdc;
    }
    /// <summary>
    /// Adds this round's bonus, then advances. After the last result the seven-out image fades in
    /// and BonusOver runs 1 s later. Otherwise the banner chain runs: 0.8 s, then 2 s, then 0.8 s
    /// re-enables the button and rolls again in auto mode.
    /// </summary>
    void OnOnceDiceRollEnd()
    {
        FireRollDiceResult roundResult = _curDiceResults[CurRound];
        TotalBonusNum += roundResult.odd * _curBetNum;
        CurRound++;

        if (CurRound >= _curDiceResults.Count)
        {
            SevenOutImg.gameObject.SetActive(true);
            SevenOutImg.color = new Color(255, 255, 255, 0);
            SevenOutImg.DOFade(1, 0.8f);
            Timer.Register(1f, () =>
            {
                BonusOver();
            },null, false);


        }
        else
        {

            Timer.Register(0.8f, () =>
            {
                ShowRollRound(true);
                Timer.Register(2f, () =>
                {
                    RoundOut();
                    Timer.Register(0.8f, () =>
                    {
                        SetButtonEnable(true);
                        if (IsAutoRoll)
                        {
                            RollDice();
                        }
                    },
                     null, false);

                }, null, false);

            }, null, false);
        }
    }
    public delegate void BonusOverMethod(long winChips);
    /// <summary>
    /// Set by the caller; receives TotalBonusNum when the sequence ends.
    /// </summary>
    public BonusOverMethod OnBonusOver;
    void BonusOver()
    {

        // Returns every die from all rounds to the pool.
        foreach (var dice in _curDiceObjs)
        {
            GameObjectPoolManager.Destroy(dice);
        }
        _curDiceObjs.Clear();
        HideDiceHitEffect();
        SevenOutImg.gameObject.SetActive(false);

        WinChipsGroup.SetActive(true);
        WinChipsGroup.transform.localScale = Vector3.zero;
        WinChipsGroup.transform.DOScale(Vector3.one, 0.5f);
        WinChipsText.text = "0";
        // Counts from 0 up to the total over 1.5 s.
        NumberCounterForTM.Instance.SetTextCountTo(WinChipsText, TotalBonusNum, 1.5f, "#,##0");

        // Listeners are told only after the 3 s win display and Hide, so they take over from a
        // hidden game.
        Timer.Register(3f, () =>
        {
            WinChipsGroup.SetActive(false);
            Hide();
            if (OnBonusOver != null)
            {
                OnBonusOver(TotalBonusNum);
            }
        },null,false);
    }



    void ClearFlyObjs()
    {
        foreach (var t in FlyObjs)
        {
            // DOKill stops the tweens without completing them, so their OnComplete steps do not
            // also remove or pool the object.
            t.transform.DOKill();
            GameObjectPoolManager.Destroy(t);
        }
        FlyObjs.Clear();
    }
    /// <summary>
	/// Generates the burst image.
	/// </summary>
	/// <returns>["totalTime"].</returns>
	/// <param name="center">Center.</param>
	/// <param name="width">Width.</param>
	/// <param name="minHeigh">min height up center.</param>
	/// <param name="maxHeight">max height up center.</param>
	/// <param name="targetPos">Target position.</param>
	/// <param name="num">Number.</param>
	public float GenerateBurstImage(Vector2 center, float width, float minHeigh, float maxHeight, Vector2 targetPos, int num)
    {
        // Clears earlier live images first. Each of the num images gets a random x within ±width/2
        // of center, a random rise between the two heights and a start delay of 0–0.5 s. It
        // returns 1 s (0.5 s rise + 0.5 s flight) plus the longest delay; for example, a longest
        // delay of 0.42 gives 1.42.
        ClearFlyObjs();
        float halfwidth = width / 2;
        float totalTime = 1f;
        float maxBurstTime = 0;
        for (int i = 0; i < num; i++)
        {
            float xOffset = UnityEngine.Random.Range(-halfwidth, halfwidth);
            Vector2 randPos = center + new Vector2(xOffset, 0);

            float height = UnityEngine.Random.Range(minHeigh, maxHeight);
            Vector2 destPos = randPos + new Vector2(0, height);
            float delayTime = UnityEngine.Random.Range(0, 0.5f);
            if(delayTime>maxBurstTime)
            {
                maxBurstTime = delayTime;
            }

            Timer.Register(delayTime, () =>
            {
                var  go = GameObjectPoolManager.Spawn(FlyObjPreb);
                go.layer = 8;
                var trans2d = go.GetComponent<RectTransform>();
                trans2d.GetComponent<RectTransform>().SetParent(HitBonusGroup.transform);
                
                trans2d.localPosition = Vector3.zero;
                trans2d.anchoredPosition = randPos;
                trans2d.localScale = Vector3.zero;
                trans2d.localRotation = Quaternion.identity;
                FlyObjs.Add(go);

                ImageAnimator imgMat = go.GetComponent<ImageAnimator>();

                // A random start frame out of 64 keeps the images out of step with each other.
                int initFrameId = UnityEngine.Random.Range(0, 64);
                imgMat.Play(initFrameId);
                trans2d.DOScale(Vector3.one, 0.5f);
                // Two stages: grow while rising for 0.5 s, then shrink to 0.2 while flying to
                // targetPos for 0.5 s. After that the image leaves FlyObjs and goes back to the
                // pool.
                trans2d.DOAnchorPos(destPos, 0.5f).OnComplete(() =>
                {
                    trans2d.DOScale(new Vector3(0.2f,0.2f,0.2f), 0.5f);
                    trans2d.DOAnchorPos(targetPos, 0.5f).OnComplete(() =>
                    {
                        FlyObjs.Remove(go);
                        GameObjectPoolManager.Destroy(go);
                    });
                });

            },null,false);
        }
        totalTime += maxBurstTime;
        return totalTime;
    }
}

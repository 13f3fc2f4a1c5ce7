/*
 * Runs the daily login reward popup. InitScene resets all five day tiles and highlights the
 * current streak day. It then starts a chain of coroutines, each waiting before it starts the
 * next: multiplier at 1 s, VIP bonus at 2 s, total chips at 3 s, and the collect button at 5 s.
 * Collect hides the popup and starts a fly effect from the button to the chips display. When that
 * effect ends, the displayed chips are refreshed from the user's current balance.
 */
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DailyAwardManager : MonoBehaviour
{
    public Text Day1ActiveText;
    public Text Day1InActiveText;
    public GameObject Day1Active;
    public GameObject Day1InActive;

    public Text Day2ActiveText;
    public Text Day2InActiveText;
    public GameObject Day2Active;
    public GameObject Day2InActive;

    public Text Day3ActiveText;
    public Text Day3InActiveText;
    public GameObject Day3Active;
    public GameObject Day3InActive;

    public Text Day4ActiveText;
    public Text Day4InActiveText;
    public GameObject Day4Active;
    public GameObject Day4InActive;

    public Text Day5ActiveText;
    public Text Day5InActiveText;
    public GameObject Day5Active;
    public GameObject Day5InActive;

    public Text BonusText;
    public Text MultiplierText;
    public Text VipBonusText;
    public Text TotalChipsText;

    public AudioClip TodaySoundClip;
    public AudioClip X1SoundClip;

    public GameObject CollectButton;
    public GameObject Fireworks;
    public GameObject MultipierEffect;
    public FallDownImageEffect FallDownCoinEffect;
    public RectTransform ChipsTrans;

    public FlyImageEffect FlyEffect;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Accepts streak days 1 to 5; any other value leaves every tile in its default state. For day
    /// N, tile N shows its active object with "Today" and tile N+1's inactive label reads
    /// "Tomorrow". For example, day 3 highlights Day3 and labels Day4 "Tomorrow", while day 5 has
    /// no next tile to label.
    /// </summary>
    private void SetActiveDay(int day)
    {
        switch (day)
        {
            case 1:
                Day1ActiveText.text = "Today";
                Day2InActiveText.text = "Tomorrow";
                Day1Active.SetActive(true);
                Day1InActive.SetActive(false);
                break;
            case 2:
                Day2ActiveText.text = "Today";
                Day3InActiveText.text = "Tomorrow";
                Day2Active.SetActive(true);
                Day2InActive.SetActive(false);
                break;
            case 3:
                Day3ActiveText.text = "Today";
                Day4InActiveText.text = "Tomorrow";
                Day3Active.SetActive(true);
                Day3InActive.SetActive(false);
                break;
            case 4:
                Day4ActiveText.text = "Today";
                Day5InActiveText.text = "Tomorrow";
                Day4Active.SetActive(true);
                Day4InActive.SetActive(false);
                break;
            case 5:
                Day5ActiveText.text = "Today";
                Day5Active.SetActive(true);
                Day5InActive.SetActive(false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// SetActiveDay only switches one tile on and never switches others off, so this reset must run
    /// first. It also hides the collect button and effects so a reopened popup starts from scratch.
    /// </summary>
    private void SetDefault()
    {
        Day1ActiveText.text = "Day 1";
        Day1InActiveText.text = "Day 1";
        Day1Active.SetActive(false);
        Day1InActive.SetActive(true);

        Day2ActiveText.text = "Day 2";
        Day2InActiveText.text = "Day 2";
        Day2Active.SetActive(false);
        Day2InActive.SetActive(true);

        Day3ActiveText.text = "Day 3";
        Day3InActiveText.text = "Day 3";
        Day3Active.SetActive(false);
        Day3InActive.SetActive(true);

        Day4ActiveText.text = "Day 4";
        Day4InActiveText.text = "Day 4";
        Day4Active.SetActive(false);
        Day4InActive.SetActive(true);

        Day5ActiveText.text = "Day 5";
        Day5InActiveText.text = "Day 5";
        Day5Active.SetActive(false);
        Day5InActive.SetActive(true);

        CollectButton.SetActive(false);
        Fireworks.SetActive(false);
        MultipierEffect.SetActive(false);
    }

    public void InitScene(DailyAward award)
    {
        // The order matters: reset, then highlight the streak day, then play sounds and effects.
        SetDefault();

        SetActiveDay(award.consecutiveLoginDay);//确定是哪一天(1,2,3...)

        AudioManager.Instance.PlaySoundEffect(TodaySoundClip, false);

        // Unity cannot start a coroutine on an inactive GameObject, so the popup is activated
        // before StartCoroutine below.
        this.gameObject.SetActive(true);

        // The "#,##0" format adds digit grouping with no decimals, e.g. 12500 becomes "12,500".
        BonusText.text = award.awardChipsPerDay.ToString("#,##0");//每日奖金
        Fireworks.SetActive(true);//庆贺效果开启

        StartCoroutine(SetMultiplierText(award));
    }


    public IEnumerator SetMultiplierText(DailyAward award)
    {
        yield return new WaitForSeconds(1);

        AudioManager.Instance.PlaySoundEffect(X1SoundClip, false);

        // The multiplier shown is the streak day itself, e.g. day 4 gives "x4".
        MultiplierText.text = "x" + award.consecutiveLoginDay;
        MultipierEffect.SetActive(true);

        StartCoroutine(SetVipBonusText(award));
    }

    public IEnumerator SetVipBonusText(DailyAward award)
    {
        yield return new WaitForSeconds(1);

        AudioManager.Instance.PlaySoundEffect(X1SoundClip, false);

        VipBonusText.text = award.vipBonus.ToString("#,##0");//VipBonus倍数的数字

        StartCoroutine(SetTotalChipsText(award));
    }

    public IEnumerator SetTotalChipsText(DailyAward award)
    {
        yield return new WaitForSeconds(1);

        SceneManager.Instance.GeneralGoldIncreaseSound(2);

        // Hands the total text, award.awardChips, a 2-second duration and the same grouping format
        // to NumberCounter.
        NumberCounter.Instance.SetTextCountTo(TotalChipsText, award.awardChips, 2f, "#,##0");

        FallDownCoinEffect.StartToFall();//金币倍数效果

        StartCoroutine(EnableCollectButton(award));
    }

    public IEnumerator EnableCollectButton(DailyAward award)
    {
        // The wait equals the 2-second duration given to NumberCounter in the previous step.
        yield return new WaitForSeconds(2);
        CollectButton.SetActive(true);
    }

    public void Collect()
    {
        // OnEffectEnd is passed as the callback so the chips label updates only when the fly
        // effect reports completion.
        FlyEffect.StartToFly(CollectButton.GetComponent<RectTransform>(), ChipsTrans, OnEffectEnd);
        SceneManager.Instance.GeneralClickButtonSound();
        this.gameObject.SetActive(false);
        FallDownCoinEffect.StopToFall();//倍数部分结束
        Fireworks.SetActive(false);//结束效果

        PlayerDataManager.Instance.OpenTimelyOffer();
    }

    private void OnEffectEnd()
    {
        // Reads the balance from UserController at that moment instead of from the award.
        PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips);
    }
}

using System;
using System.Collections;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player bar that stays on screen from the lobby into every slot (chips, level, home button)
/// and the dialogs shared by those scenes. Instance is set in Awake and kept across scene loads.
/// </summary>
public class PlayerDataManager : MonoBehaviour
{
    public static PlayerDataManager Instance { get; private set; }

    public GameObject PlayerBar;
    public Text ChipsText;
    public Text LevelText;
    public Image LevelBar;
    public Button HomeButton;

    public GameObject PurchasePopup;
    public Text PurchasePopupText;

    public GameObject LevelUpWindow;
    public Text LevelUpText;
    public Text LevelUpBonusText;

    public GameObject TimelyOfferWindow;
    public GameObject ShopWindow;

    public DailyAwardManager dailyAwardManager;
    public EasterOfferManager easterOfferManager;
    public SettingManager settingManager;
    public RatingManager ratingManager;
    public OutOfCreditManager outOfCreditManager;
    public BigWinWheelManager bigWinWheelManager;

    /// <summary>
    /// How long the lobby shows its rate-us button after BeginShowLobbyRateUsButton.
    /// </summary>
    private const float RateUsButtonSeconds = 600f;

    public bool bShowRateUsButton;
    public Action OnRateUsTimeOut;

    private float rateUsSecondsLeft;
    private int shownLevel;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        if (bShowRateUsButton)
        {
            rateUsSecondsLeft -= Time.deltaTime;
            if (rateUsSecondsLeft <= 0)
            {
                bShowRateUsButton = false;
                if (OnRateUsTimeOut != null)
                {
                    OnRateUsTimeOut();
                }
            }
        }
    }

    /// <summary>
    /// Shows the bar with the player's chips and level; the home button leads out of a slot, so
    /// the lobby hides it.
    /// </summary>
    public void InitPlayerBar()
    {
        Show(true);
        shownLevel = UserController.Instance.User.player.level;
        UpdatePlayerChipsText(UserController.Instance.User.player.chips);
        UpdateLevelBarProgress();
        HomeButton.gameObject.SetActive(!Application.loadedLevelName.Equals("Lobby"));
        SetHomeButtonActive(true);
    }

    /// <summary>
    /// The setting window offers the Facebook login to guests only.
    /// </summary>
    public void InitSettingWindow()
    {
        settingManager.FacebookLoginButton.SetActive(string.IsNullOrEmpty(UserController.Instance.FacebookId));
    }

    public void Show(bool show)
    {
        PlayerBar.SetActive(show);
    }

    /// <summary>
    /// Off while the reels spin, so the player can't leave the slot in the middle of a spin.
    /// </summary>
    public void SetHomeButtonActive(bool active)
    {
        HomeButton.interactable = active;
    }

    /// <summary>
    /// Sets the chips text at once, or counts it up (or down) to chips over seconds, with the
    /// gold sound when playSound is set.
    /// </summary>
    public void UpdatePlayerChipsText(long chips, bool animate = false, float seconds = 2f, bool playSound = false)
    {
        if (animate)
        {
            NumberCounter.Instance.SetTextCountTo(ChipsText, chips, seconds, "#,##0");
            if (playSound)
            {
                SceneManager.Instance.GeneralGoldIncreaseSound((int)seconds);
            }
        }
        else
        {
            NumberCounter.Instance.Stop(ChipsText);
            ChipsText.text = chips.ToString("#,##0");
        }
    }

    /// <summary>
    /// Shows "+chips" over the bar for the given seconds.
    /// </summary>
    public void DisplayPurchasePopup(long chips, float seconds)
    {
        PurchasePopupText.text = "+" + chips.ToString("#,##0");
        PurchasePopup.SetActive(true);
        StartCoroutine(HidePurchasePopup(seconds));
    }

    IEnumerator HidePurchasePopup(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        PurchasePopup.SetActive(false);
    }

    /// <summary>
    /// Fills the level bar with the player's exp out of the exp the level takes.
    /// </summary>
    public void UpdateLevelBarProgress()
    {
        var player = UserController.Instance.User.player;
        LevelText.text = player.level.ToString();
        long levelExp = EconomyController.Instance.GetLevelEconomy(player.level).exp;
        LevelBar.fillAmount = levelExp > 0 ? (float)player.exp / levelExp : 1f;
    }

    /// <summary>
    /// Opens the level-up window, with the chips the new level brings, when the level has risen
    /// since the bar last showed it; the bar counts up to the balance, which holds those chips
    /// (the machines count it up only after a win).
    /// </summary>
    public void ShowLevelUpWindow(LevelUpBonus levelUpBonus)
    {
        if (levelUpBonus.level > shownLevel)
        {
            UpdatePlayerChipsText(UserController.Instance.User.player.chips, true);
            LevelUpText.text = levelUpBonus.level.ToString();
            LevelUpBonusText.text = levelUpBonus.bonus.ToString("#,##0");
            LevelUpWindow.SetActive(true);
            AnalyticsManager.LogLevelUp(levelUpBonus.level);
        }

        shownLevel = levelUpBonus.level;
    }

    /// <summary>
    /// The shop and the timely offer open with the goods that their window's EasterOfferManager
    /// asks its route for.
    /// </summary>
    public void OnClickBuyButton()
    {
        ShopWindow.GetComponent<EasterOfferManager>().Open();
    }

    public void OpenTimelyOffer()
    {
        TimelyOfferWindow.GetComponent<EasterOfferManager>().Open();
    }

    /// <summary>
    /// Shows the lobby's rate-us button for RateUsButtonSeconds; OnRateUsTimeOut runs when they
    /// have passed.
    /// </summary>
    public void BeginShowLobbyRateUsButton()
    {
        bShowRateUsButton = true;
        rateUsSecondsLeft = RateUsButtonSeconds;
    }

    public void EndShowLobbyRateUsButton()
    {
        bShowRateUsButton = false;
    }
}

/*
 * Drives the casino lobby screen: Start builds one slot tile per recognised economy entry and sets
 * up the player bar, purchasing and ads. It then asks the server for the daily award and,
 * depending on the reply, grants it or opens the festival shop or the timely offer. Update counts
 * down the hourly bonus every frame. About every five seconds it tries an interstitial ad and
 * refreshes the rewarded-ad button. A coroutine polls jackpot values every ten seconds and pushes
 * them to every tile. Rate-us callbacks are registered on PlayerDataManager and cleared in
 * OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using Facebook.Unity;
using SimpleJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LobbySceneManager : MonoBehaviour
{
    public GameObject GameTypeItemPre;
    public GridLayoutGroup GameTypeItemGrid;
    public ScrollRect GameTypeScrollRect;
    public GameObject RankWindow;
    public GameObject GameTypeWindow;

    /// <summary>
    /// Indexed by the values in GameTypeToIdxMap; a map index at or beyond its Length makes
    /// InitGameTypeItem skip that slot.
    /// </summary>
    public GameObject[] GameTypeItemPrfbArray;

    public Button CollectButton;
    public Image CollectTextImage;

    public Text HourlyBonusTimeText;
    public Image HourlyBonusProgress;

    public GameObject TimelyOfferOnButton;
    public GameObject TimelyOfferOffButton;

    public GameObject RewardedAdsButton;

    public GameObject FacebookLoginButton;

    public GameObject RateUsButton;

    /// <summary>
    /// Tiles created by InitGameTypeItem, kept so each jackpot poll can update them.
    /// </summary>
    private List<GameTypeItem> gameTypeItems = new List<GameTypeItem>();
    private Dictionary<string, int> GameTypeToIdxMap = new Dictionary<string, int>();
    
    /// <summary>
    /// Despite its name, holds the time left until the hourly bonus unlocks; set by
    /// InitHourlyBonusProgress and reduced by Time.deltaTime every frame, going negative once the
    /// bonus is ready.
    /// </summary>
    private float mSecondsSinceLastAward;
    private float mCurHourlySecs;
    private float mCurHourlyMins;
    /// <summary>
    /// Update runs its throttled block when Time.time passes nextActionTime, then adds this period
    /// to it. Because it adds rather than resets, a long stall runs the block on several successive
    /// frames until it catches up; starting nextActionTime at 0 makes the first block run almost at
    /// once.
    /// </summary>
    private float period = 5f;
    /// <summary>
    /// Set once an interstitial has actually been shown, or when the daily-award reply says the
    /// user should not see ads; either way it stops further interstitial attempts in this lobby.
    /// </summary>
    public bool hasPlayedAds = false;
    /// <summary>
    /// Set only after the daily-award reply arrives, whatever its outcome; Update tries no
    /// interstitial before then.
    /// </summary>
    public bool hasGetDailyAwards = false;
    /// <summary>
    /// Set when the daily award was granted; makes the interstitial use the LaunchScreen placement
    /// instead of LobbyScreen.
    /// </summary>
    public bool isFirstTimeEnterLobby = false;
    private float nextActionTime = 0.0f;

    void Start()
    {
        // Must run before InitGameTypeItem, which looks up every slot's clientResource in this
        // map.
        InitGameTypeMap();
        InitGameTypeItem();
        Debug.Log("Set player status bar");
        Debug.Log(PlayerDataManager.Instance);
        PlayerDataManager.Instance.gameObject.SetActive(true);

        PlayerDataManager.Instance.InitPlayerBar();
        PlayerDataManager.Instance.InitSettingWindow();
        InitHourlyBonusProgress();
        PurchaseManager.Instance.InitializePurchasing();
        Debug.Log("Finish PurchaseManager initialization");

        if (string.IsNullOrEmpty(UserController.Instance.FacebookId))
        {
            FacebookLoginButton.SetActive(true);
        }
        else
        {
            FacebookLoginButton.SetActive(false);
        }

        if (UserController.Instance.CanUserSeeAds())
        {
            Debug.Log("Start lobby preloadAds");
            AdsManager.Instance.PreloadAds();
            Debug.Log("lobby preloadAds complete");
        }
        
        Debug.Log("Getting daily award");
        // The reply arrives asynchronously, so the lobby is already running when this delegate
        // executes.
        PomeloConnector.Instance.Execute(AppClient.GetUserDailyAwardRoute, new JsonObject(),
            delegate(JsonObject data)
            {
                var choice = JsonHelper.DeserializeObject<DailyAwardResponse>(data);
                Debug.Log("Getting daily award result:" + choice.success);
                if (choice.success)
                {
                    // Schedules a local notification 18 * 60 * 60 * 1000 = 64,800,000 ms, that is
                    // 18 hours ahead.
                    OneTimeBigIcon(18 * 60 * 60 * 1000, "Your DAILY BONUS is ready!", "Come and pick it up!");
                    UserController.Instance.UpdateUser(choice.user);
                    PlayerDataManager.Instance.dailyAwardManager.InitScene(choice.dailyAward);
                    AnalyticsManager.LogBonus("DailyBonus", choice.dailyAward.awardChips);
                    UserController.Instance.EnterSlotCount = 2;
                    isFirstTimeEnterLobby = true;
                    // Only call that passes true; if it fails, hasPlayedAds is set so no
                    // interstitial is attempted in this lobby.
                    if (!UserController.Instance.CanUserSeeAds(true))
                    {
                        Debug.Log("Should not seeing ads");
                        hasPlayedAds = true;
                    }
                }
                else
                {
                    // Both window bounds are read as milliseconds since the Unix epoch and
                    // compared against UtcNow, with both ends inclusive.
                    var summerSaleStartDateTime = new DateTime(1970, 1, 1).AddMilliseconds((double)Convert.ToInt64(EconomyController.Instance.Economy.gameParameters.chrismasFestivalStartTime));
                    var summerSaleEndDateTime = new DateTime(1970, 1, 1).AddMilliseconds((double)Convert.ToInt64(EconomyController.Instance.Economy.gameParameters.chrismasFestivalEndTime));
                    if (summerSaleStartDateTime <= DateTime.UtcNow && DateTime.UtcNow <= summerSaleEndDateTime)
                    {
                        PomeloConnector.Instance.Execute(AppClient.ListFestivalShop, new JsonObject(),
                            delegate(JsonObject deal)
                            {
                                Debug.Log(deal);
                                var shop = JsonHelper.DeserializeObject<Shop>(deal["deal"]);
                                // An empty goods list opens nothing.
                                if (shop.shopGoods.Count != 0)
                                {
                                    PlayerDataManager.Instance.easterOfferManager.Open(shop);
                                }
                            });
                    }
                    else
                    {
                        PlayerDataManager.Instance.OpenTimelyOffer();
                    }
                }

                hasGetDailyAwards = true;

                // Runs after every daily-award reply, success or not, but only for the iOS store
                // type.
                if (AppClient.StoreType == AppClient.ios)
                {
                    Debug.Log("Attempt to restore purchase");
                    PurchaseManager.Instance.RestorePurchases();
                }
            });

        CheckRateUsButton();
    }


    /// <summary>
    /// Runs every frame; the countdown and offer button update each frame, the ad logic only on the
    /// five-second tick.
    /// </summary>
    void Update()
    {
        UpdateHourlyBonusTimeCount();
        UpdateTimelyOfferButton();
        // When the next action time has been reached for the next loop...
        if (Time.time > nextActionTime)
        {
            // ..increment the next time for the next loop in the future...
            nextActionTime += period;
            // ...and run the requested code!
            Debug.Log("hasGetDailyAwards " + hasGetDailyAwards +
                      " Spend is:" + UserController.Instance.User.player.spent +
                      " Has played ads:" + hasPlayedAds);
            // An interstitial needs the daily-award reply, no earlier show this lobby, and a user
            // allowed ads; if ShowInterstitials returns false, hasPlayedAds stays false and the
            // attempt repeats on the next tick.
            if (hasGetDailyAwards && !hasPlayedAds && UserController.Instance.CanUserSeeAds())
            {
                Debug.Log("Acutally an ads should be displayed");
                if (AdsManager.Instance.ShowInterstitials(isFirstTimeEnterLobby
                    ? AdsManager.LaunchScreen
                    : AdsManager.LobbyScreen))
                {
                    hasPlayedAds = true;
                }

                // Preloads after every attempt so the next attempt and the rewarded button have
                // content ready.
                AdsManager.Instance.PreloadAds();
                AdsManager.Instance.PreloadRewardedAds();
            }

            UpdateRewardedAdsButton();
        }
    }

    private void InitGameTypeMap()
    {
        // Dictionary.Add throws on a duplicate key, so this must run once per instance; the values
        // are indices into GameTypeItemPrfbArray.
        GameTypeToIdxMap.Add("DoubleDiamond", 0);
        GameTypeToIdxMap.Add("DoubleGold", 1);
        GameTypeToIdxMap.Add("TripleDiamond", 2);
        GameTypeToIdxMap.Add("TripleRedHotSeven", 3);
        GameTypeToIdxMap.Add("WildRedSeven", 4);
        GameTypeToIdxMap.Add("RedWhiteBlue", 5);
        GameTypeToIdxMap.Add("RedHotRespin", 6);
        GameTypeToIdxMap.Add("FiveTimeMadness", 7);
        GameTypeToIdxMap.Add("FiveTimeRespin", 8);
        GameTypeToIdxMap.Add("DavinciDiamond3", 9);
        GameTypeToIdxMap.Add("QuickHit", 10);
        GameTypeToIdxMap.Add("LightningLink", 11);
        GameTypeToIdxMap.Add("FuFuFu", 12);
        GameTypeToIdxMap.Add("LightningLinkBigWheel", 13);
        GameTypeToIdxMap.Add("TripleRedHotSevensFreespin", 14);
        GameTypeToIdxMap.Add("FiveXSliding", 15);
        GameTypeToIdxMap.Add("RapidFireSevens", 16);
        GameTypeToIdxMap.Add("FrozenLand", 17);
        GameTypeToIdxMap.Add("QuickHitMegaDiamond", 18);
        GameTypeToIdxMap.Add("Thor", 19);
        GameTypeToIdxMap.Add("TopDollar", 20);
        GameTypeToIdxMap.Add("DoubleGoldJackPot", 21);
        GameTypeToIdxMap.Add("FireRoll", 22);
    }

    private IEnumerator GetJackPots()
    {
        // Short delay before the first poll, then one every 10 seconds; Unity stops the coroutine
        // when this object is destroyed or deactivated.
        yield return new WaitForSeconds(0.2f);
        while (true)
        {
            GetJackPotsFromServer();
            yield return new WaitForSeconds(10);
        }
    }

    private void GetJackPotsFromServer()
    {
        var json = new JsonObject();
        PomeloConnector.Instance.Execute(AppClient.SlotGetAllJackPotBonus, json, delegate(JsonObject data)
        {
            var choice = JsonHelper.DeserializeObject<JackpotResult>(data);
            // If two results share a slotCode, the later one overwrites the earlier.
            var ProgressiveDict = new Dictionary<string, ProgressiveResult>();
            foreach (var progressive in choice.result)
            {
                ProgressiveDict[progressive.slotCode] = progressive;
            }

            foreach (var gameTypeItem in gameTypeItems)
            {
                // Each tile receives the whole map and reads its own entry from it.
                gameTypeItem.UpdateProgressive(ProgressiveDict);
            }
        });
    }

    private void InitHourlyBonusProgress()
    {
        // Button stays locked until CheckCurHourlyBonus sees the countdown at or below zero.
        CollectButton.interactable = false;
        CollectTextImage.gameObject.SetActive(false);
        var awardTime = JsonHelper.ConvertJsonStringToDateTime(UserController.Instance.User.awardTimeStamps
            .lastHourlyAwardTimeStamp);
        // Target is the last hourly award plus one hour; the remaining difference in TimeToInt
        // units is clamped to 0, so a target already past makes the bonus ready on the next frame.
        var nextAwardTime = TimeUtility.TimeToInt(awardTime.AddHours(1.0f));
        var curTime = TimeUtility.TimeToInt(DateTime.UtcNow);
        mSecondsSinceLastAward = nextAwardTime - curTime >= 0 ? nextAwardTime - curTime : 0;
    }

    private void CheckCurHourlyBonus(float nSecondsSinceLastAward)
    {
        // Fraction of an hour still to wait; the fill grows as it shrinks, e.g. half of ONEHOUR
        // remaining gives fillAmount 0.5.
        var timeRemainingToUnlock = nSecondsSinceLastAward / TimeUtility.ONEHOUR;

        HourlyBonusProgress.fillAmount = 1.0f - timeRemainingToUnlock;

        if (timeRemainingToUnlock <= 0)
        {
            // Reached on every later frame as well while the countdown stays negative, until a
            // collect restarts it.
            CollectButton.interactable = true;
            CollectTextImage.gameObject.SetActive(true);
            HourlyBonusTimeText.text = "";
        }
        else
        {
            CollectButton.interactable = false;
            // Minutes are the whole quotient by SecondsToMinutes and seconds the remainder, each
            // padded to two digits; with that constant at 60, a value of 125 shows "02:05".
            mCurHourlyMins = (int) (nSecondsSinceLastAward / TimeUtility.SecondsToMinutes);
            mCurHourlySecs = (int) (nSecondsSinceLastAward % TimeUtility.SecondsToMinutes);
            HourlyBonusTimeText.text = mCurHourlyMins.ToString("00") + ":" + mCurHourlySecs.ToString("00");
        }
    }

    private void UpdateRewardedAdsButton()
    {
        if (UserController.Instance.CanUserSeeAds())
        {
            if (AdsManager.Instance.CanShowRewardedVideo())
            {
                // SetActive is called only on a change of state, here and in
                // UpdateTimelyOfferButton.
                if (!RewardedAdsButton.activeSelf)
                {
                    RewardedAdsButton.SetActive(true);
                }
            }
            else
            {
                if (RewardedAdsButton.activeSelf)
                {
                    RewardedAdsButton.SetActive(false);
                }
            }
        }
        else
        {
            RewardedAdsButton.SetActive(false);
        }
    }

    private void UpdateTimelyOfferButton()
    {
        // Minutes 0 to 50 of each UTC hour show the On button and 51 to 59 the Off button; e.g.
        // xx:50 shows On, xx:51 shows Off.
        if (DateTime.UtcNow.Minute <= 50)
        {
            if (!TimelyOfferOnButton.activeSelf)
            {
                TimelyOfferOnButton.SetActive(true);
            }

            if (TimelyOfferOffButton.activeSelf)
            {
                TimelyOfferOffButton.SetActive(false);
            }
        }
        else
        {
            if (TimelyOfferOnButton.activeSelf)
            {
                TimelyOfferOnButton.SetActive(false);
            }

            if (!TimelyOfferOffButton.activeSelf)
            {
                TimelyOfferOffButton.SetActive(true);
            }
        }
    }

    private void UpdateHourlyBonusTimeCount()
    {
        mSecondsSinceLastAward -= Time.deltaTime;
        CheckCurHourlyBonus(mSecondsSinceLastAward);
    }

    private void InitGameTypeItem()
    {
        foreach (var slotEconomy in EconomyController.Instance.SlotEconomyList)
        {
            // Null or unmapped resources are logged and skipped; an index past the prefab array is
            // skipped without a warning.
            if (slotEconomy.clientResource != null && GameTypeToIdxMap.ContainsKey(slotEconomy.clientResource))
            {
                int idx = GameTypeToIdxMap[slotEconomy.clientResource];
                if (idx >= GameTypeItemPrfbArray.Length)
                {
                    continue;
                }

                GameObject gameTypeItem = Instantiate(GameTypeItemPrfbArray[idx], Vector3.zero, Quaternion.identity);
                GameTypeItem gameTypeItemScript = gameTypeItem.GetComponent<GameTypeItem>();
                gameTypeItemScript.SetSlotEco(slotEconomy);
                gameTypeItems.Add(gameTypeItemScript);
                // SetParent keeps the world transform by default, so the scale is reset to 1
                // afterwards.
                gameTypeItem.transform.SetParent(GameTypeItemGrid.transform);
                gameTypeItem.transform.localPosition = new Vector3(0, 1000, 0);
                gameTypeItem.transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                Debug.LogWarning("Can't find gametype:" + slotEconomy.clientResource);
            }
        }

        // 0 scrolls the tile strip to its left edge.
        GameTypeScrollRect.horizontalNormalizedPosition = 0;
        var width = GameTypeScrollRect.GetComponent<RectTransform>().rect.width;
        var height = GameTypeScrollRect.GetComponent<RectTransform>().rect.height;

        // Polling starts only after all tiles exist, so every poll reaches all of them.
        StartCoroutine(GetJackPots());
    }

    public void OnclickFacebookLoginButton()
    {
        PlayerDataManager.Instance.settingManager.OnClickFacebookLoginButton();
    }

    public void OnClickRewardedVideo()
    {
        AdsManager.Instance.ShowRewardedVideo();
    }

    public void OnClickTimelyOffer()
    {
        PlayerDataManager.Instance.OpenTimelyOffer();
    }

    public void OnClickCollectButton()
    {
        PomeloConnector.Instance.Execute(AppClient.GetUserHourlyAwardRoute, new JsonObject(), delegate(JsonObject data)
        {
            var choice = JsonHelper.DeserializeObject<HourlyAward>(data);
            // Schedules a reminder 3,600,000 ms, one hour, ahead; InitHourlyBonusProgress then
            // restarts the countdown from the updated user's timestamp.
            OneTimeBigIcon(1 * 60 * 60 * 1000, "Your HOURLY BONUS is ready!", "Come and pick it up!");
            AnalyticsManager.LogBonus("HourlyBonus", choice.awardChips);
            UserController.Instance.UpdateUser(choice.user);
            InitHourlyBonusProgress();

            var animationSpeed = 2f;
            // The same speed is passed to the chip text animation and the popup so both run
            // together.
            PlayerDataManager.Instance.UpdatePlayerChipsText(choice.user.player.chips, true, animationSpeed, true);
            PlayerDataManager.Instance.DisplayPurchasePopup(choice.awardChips, animationSpeed);
        });
    }

    public void OneTimeBigIcon(long delayMs, string title, string description)
    {
        // Both the daily and the hourly reminder use notification id 1 here.
        LocalNotification.SendNotification(1, delayMs, title, description,
            new Color32(0xbb, 0xc4, 0xd1, 255),
            true, true, true, "notify_icon_big");
    }

    public void OnClickLeaderBoardButton()
    {
        SceneManager.Instance.GeneralClickButtonSound();
        // The player bar is hidden while the rank window is open and restored by the back button;
        // OnClickLobbyButton leaves it as it is.
        PlayerDataManager.Instance.gameObject.SetActive(false);
        RankWindow.SetActive(true);
    }

    public void OnClickLeaderBoardBackButton()
    {
        SceneManager.Instance.GeneralClickButtonSound();
        PlayerDataManager.Instance.gameObject.SetActive(true);
        RankWindow.SetActive(false);
    }

    public void OnClickLobbyButton()
    {
        SceneManager.Instance.GeneralClickButtonSound();
        RankWindow.SetActive(false);
        GameTypeWindow.SetActive(true);
    }

    public void AppInviteCallback(IAppInviteResult result)
    {
        AnalyticsManager.LogEvent("facebookinvite");
        Debug.Log(result);
    }

    public void OnClickFriendsButton()
    {
        SceneManager.Instance.GeneralClickButtonSound();
        // Without a Facebook id the click starts login instead of an invite; if the SDK is not
        // initialized it does nothing.
        if (string.IsNullOrEmpty(UserController.Instance.FacebookId))
        {
            PlayerDataManager.Instance.settingManager.OnClickFacebookLoginButton();
            return;
        }

        if (!FB.IsInitialized)
        {
            return;
        }

        // Message text depends on the store type; every other request option is left null.
        string title = AppClient.StoreType == AppClient.googleplay
            ? "Come play Fast Hit Slots-My Vegas Slots Casinos!"
            : "Come play Slots Red Hot 777- Free Vegas Jackpot Slot Machines!";
        FB.AppRequest(
            title,
            null,
            null,
            null,
            null,
            null,
            null,
            delegate(IAppRequestResult result)
            {
                // The event is logged whatever the result holds.
                AnalyticsManager.LogEvent("facebookinvite");
                Debug.Log("Result is:" + result);
            }
        );
    }

    public void OnClickRateUsButton()
    {
        SceneManager.Instance.GeneralClickButtonSound();
        PlayerDataManager.Instance.ratingManager.Open();
    }

    /// <summary>
    /// Starts the show period in PlayerDataManager, then refreshes the button from its flag.
    /// </summary>
    private void ShowRateUsButton()
    {
        PlayerDataManager.Instance.BeginShowLobbyRateUsButton();
        CheckRateUsButton();
    }

    private void CheckRateUsButton()
    {
        // While shown, the singleton's timeout and the rating window's submit both hide the button
        // through these callbacks.
        if (PlayerDataManager.Instance.bShowRateUsButton)
        {
            RateUsButton.SetActive(true);
            PlayerDataManager.Instance.OnRateUsTimeOut = OnRateUsButtonTimeOut;
            PlayerDataManager.Instance.ratingManager.OnSubmitClick = OnRateButtonClick;
        }
        else
        {
            OnRateUsButtonTimeOut();
        }
    }

    private void OnRateUsButtonTimeOut()
    {
        RateUsButton.SetActive(false);
    }

    private void OnRateButtonClick()
    {
        // Ends the show period so later lobby visits keep the button hidden.
        PlayerDataManager.Instance.EndShowLobbyRateUsButton();
        RateUsButton.SetActive(false);
    }

    private void OnDestroy()
    {
        // Clears both callbacks so the long-lived managers do not call into this destroyed lobby.
        PlayerDataManager.Instance.OnRateUsTimeOut = null;
        PlayerDataManager.Instance.ratingManager.OnSubmitClick = null;
    }
}

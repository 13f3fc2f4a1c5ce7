/*
 * Chooses among the Chartboost, AppLovin and Vungle ad networks, with AdMob as an extra path, to
 * show interstitial and rewarded ads, and asks the game server for chips when a rewarded view
 * completes. Start fills per-store tables of show functions and initializes each network in them.
 * ShowInterstitials and ShowRewardedVideo then walk those tables round-robin from a saved index
 * until one network reports that it started an ad. Each Show method plays an ad if one is cached
 * and otherwise requests a load and returns false, so a miss on one call can succeed on a later
 * call. Completion callbacks from Chartboost, AppLovin and AdMob log analytics, call
 * GrantAdsReward and request the next rewarded ad.
 */
using ChartboostSDK;
using GoogleMobileAds.Api;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using System.Collections.Generic;
using SimpleJson;
using System;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;

namespace Assets.Casino.Scripts.Global
{
    /// <summary>
    /// Meant to live on one persistent GameObject, which other components reach through the static
    /// Instance.
    /// </summary>
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it is null until then, and a later AdsManager's Awake replaces it.
        /// </summary>
        public static AdsManager instance = null;
        //Placement ID
        public static string LaunchScreen = "Home Screen";
        public static string LobbyScreen = "Game Screen";
        public static string LevelUp3 = "LevelUp3";

        /// <summary>
        /// Number of slots in the rotation tables; Start sets it per store so that the modulo in
        /// the show loops stays within keys 0 to count-1.
        /// </summary>
        private int initializedAdsCount =2;

        Dictionary<string, string> chartboostPlacementMap = new Dictionary<string, string>
        {
            {LaunchScreen, "Home Screen"},
            {LobbyScreen, "Game Screen"},
            {LevelUp3, "Level Complete"},
        };

        /// <summary>
        /// InitializeVungle registers exactly these three placements, and the Vungle preload and
        /// show methods look them up by logical key.
        /// </summary>
        Dictionary<string, string> vunglePlacementMap = new Dictionary<string, string>
        {
            {LaunchScreen, "VUNGLE_PLACEMENT_ID_1"},
            {LobbyScreen, "VUNGLE_PLACEMENT_ID_2"},
            {LevelUp3, "VUNGLE_PLACEMENT_ID_3"},
        };

        /// <summary>
        /// Stays empty until Start adds zone IDs, and only the Amazon and Google Play branches add
        /// any.
        /// </summary>
        Dictionary<string, string> applovinPlacementMap = new Dictionary<string, string>
        {
        };

        /// <summary>
        /// Passed together with one of the network names below to AnalyticsManager.LogAds: the view
        /// events when an ad starts, the completed event only from reward callbacks.
        /// </summary>
        public const string InterstitialAdViewEvent = "ad_view_interstitial";
        public const string RewardedAdViewEvent = "ad_view_rewarded";
        public const string RewardedAdViewCompletedEvent = "ad_view_rewarded_completed";

        public const string chartboostName = "chartboost";
        public const string applovinName = "applovin";
        public const string admobName = "admob";
        public const string vungleName = "vungle";

        public static AdsManager Instance
        {
            get
            {
                return instance;
            }
        }


        /// <summary>
        /// Both are null until InitializeAdmob runs; the AdMob show methods catch the resulting
        /// exception and return false, while the AdMob preload methods have no try.
        /// </summary>
        public InterstitialAd adMobInterstitialAd;
        public RewardBasedVideoAd adMobRewardBasedVideoAd;
        private bool InitializeAds = false;

        /// <summary>
        /// Keyed 0 to initializedAdsCount-1, and each function returns true only when it actually
        /// started an ad; both tables are null until Start runs.
        /// </summary>
        private Dictionary<int, Func<String, bool>> intertitialsDict;
        private Dictionary<int, Func<bool>> rewardsDict;

        /// <summary>
        /// Next slot to try, kept between calls so that consecutive ads come from different
        /// networks when more than one has an ad ready.
        /// </summary>
        private int intertitialIndex = 0;
        private int rewardIndex = 0;

        private bool vungleAdInited = false;

        void Awake()
        {
            // Runs before Start, so Instance is already set when other components' Start methods
            // run; DontDestroyOnLoad keeps the object and its SDK listeners across scene loads.
            instance = this;
            DontDestroyOnLoad(this);
        }

        // Use this for initialization
        void Start()
        {
            //Initialized tbe placement ID so that they are all the same with vungle and applovin
            if (AppClient.StoreType == AppClient.amazon)
            {
                // Dictionary.Add throws on a repeated key, so this map can be filled only once per
                // instance, which holds because Start runs once per component.
                applovinPlacementMap.Add(LaunchScreen, "APPLOVIN_ZONE_ID_AMAZON_1");
                applovinPlacementMap.Add(LobbyScreen, "APPLOVIN_ZONE_ID_AMAZON_2");
                applovinPlacementMap.Add(LevelUp3, "APPLOVIN_ZONE_ID_AMAZON_3");
            }
            else
            if (AppClient.StoreType == AppClient.googleplay)
            {
                applovinPlacementMap.Add(LaunchScreen, "APPLOVIN_ZONE_ID_GOOGLE_1");
                applovinPlacementMap.Add(LobbyScreen, "APPLOVIN_ZONE_ID_GOOGLE_2");
                applovinPlacementMap.Add(LevelUp3, "APPLOVIN_ZONE_ID_GOOGLE_3");
            }
            // Google Play and iOS get two slots and Amazon three, with Vungle added; the
            // initializedAdsCount set at the end of Start must match these slot counts.
            intertitialsDict = new Dictionary<int, Func<String, bool>>();
            if (AppClient.StoreType == AppClient.googleplay)
            {
                intertitialsDict[0] = this.ShowChartboostInterstitials;
                intertitialsDict[1] = this.ShowApplovinInterstitials;
            }
            else
            if (AppClient.StoreType == AppClient.amazon)
            {
                intertitialsDict[0] = this.ShowChartboostInterstitials;
                intertitialsDict[1] = this.ShowApplovinInterstitials;
                intertitialsDict[2] = this.ShowVungleInterstitials;
            }
            else
            if (AppClient.StoreType == AppClient.ios)
            {
                intertitialsDict[0] = this.ShowChartboostInterstitials;
                intertitialsDict[1] = this.ShowApplovinInterstitials;
            }


            // Slot 2 on Amazon is ShowVungleRewardedAds, which always returns false, so the
            // rotation always steps past it.
            rewardsDict = new Dictionary<int, Func<bool>>();
            if (AppClient.StoreType == AppClient.googleplay)
            {
                rewardsDict[0] = this.ShowChartboostRewardedAds;
                rewardsDict[1] = this.ShowApplovinRewardedAds;
            }
            else
            if (AppClient.StoreType == AppClient.amazon)
            {
                rewardsDict[0] = this.ShowChartboostRewardedAds;
                rewardsDict[1] = this.ShowApplovinRewardedAds;
                rewardsDict[2] = this.ShowVungleRewardedAds;
            }
            else
            if (AppClient.StoreType == AppClient.ios)
            {
                rewardsDict[0] = this.ShowChartboostRewardedAds;
                rewardsDict[1] = this.ShowApplovinRewardedAds;
            }

            // Each store initializes the same networks it put in the tables and sets the slot
            // count to match; for any other store type nothing is initialized and the tables stay
            // empty.
            if (AppClient.StoreType == AppClient.googleplay)
            {
                InitializeChartboost();
                InitializeApplovin();

                initializedAdsCount = 2;

            }
            else
            if (AppClient.StoreType == AppClient.amazon)
            {
                InitializeChartboost();
                InitializeApplovin();
                InitializeVungle();
                initializedAdsCount = 3;
            }
            else
            if (AppClient.StoreType == AppClient.ios)
            {               
                InitializeChartboost();
                InitializeApplovin();
                initializedAdsCount = 2;
            }

        }


        public void InitializeVungle()
        {
            // Only the keys of preconfig are used; they are copied into the placement array that
            // Vungle.init takes.
            string androidID = "";

            androidID = "VUNGLE_APP_ID";


            Dictionary<string, bool> preconfig = new Dictionary<string, bool>{
        { vunglePlacementMap[LaunchScreen], false},
        { vunglePlacementMap[LobbyScreen], false},
        { vunglePlacementMap[LevelUp3], false},
    };

            string[] placementIds = new string[preconfig.Keys.Count];
            preconfig.Keys.CopyTo(placementIds, 0);

            // setup event handlers
            initializeEventHandlers();

            Debug.Log("Android ID:" + androidID + " start!");
            // init with preconfigured placements
            Vungle.init(androidID, placementIds);
        }

        //Vungle integrate
        private void initializeEventHandlers()
        {
            // A callback triggered when an ad starts and the SDK is about to show it.
            Vungle.onAdStartedEvent += (placementID) =>
            {
                Debug.Log("Ad " + placementID + " is starting!  Pause your game  animation or sound here.");
            };
            // A callback is triggered when an ad finishes.
            Vungle.onAdFinishedEvent += (placementID, args) =>
            {
                Debug.Log("Ad finished - placementID " + placementID + ", was call to action clicked:" + args.WasCallToActionClicked + ", is completed view:" + args.IsCompletedView);

            };
            // A callback is triggered when the ad playability state has changed - use Vungle.isAdvertAvailable(placementID) to query the state.
            Vungle.adPlayableEvent += (placementID, adPlayable) =>
            {
                Debug.Log("Ad's playable state has been changed! placementID " + placementID + ". Now: " + adPlayable);
            };
            // For debugging purposes, if something happens, this event will be triggered.
            Vungle.onLogEvent += (log) =>
            {
                Debug.Log("Log: " + log);
            };
            // The only Vungle handler that changes state; the others just log.
            Vungle.onInitializeEvent += () =>
            {
                this.vungleAdInited = true;
                Debug.Log("SDK initialized");
            };
        }

        public void InitializeChartboost()
        {
            // Turns on automatic caching and subscribes the reward callback; each call adds one
            // more subscription, so calling it twice would grant the reward twice per completed
            // video.
            Chartboost.setAutoCacheAds(true);
            Chartboost.setMediation(CBMediation.AdMob, "1.0");
            Chartboost.didCompleteRewardedVideo += didCompleteChartboostRewardedVideo;
        }


        public void InitializeApplovin()
        {
            // Chooses the SDK key by store and initializes the SDK, then registers this
            // GameObject's name as the listener target; the event strings arrive in
            // onAppLovinEventReceived.
            print("Initialized with proper key");
            //AppLovin Key
            if (AppClient.StoreType == AppClient.amazon)
            {
                AppLovin.SetSdkKey("APPLOVIN_SDK_KEY_AMAZON");
            }
            else
            {
                AppLovin.SetSdkKey("APPLOVIN_SDK_KEY");
            }

            AppLovin.InitializeSdk();
            //Set the listntener
            AppLovin.SetUnityAdListener(name);
            print("Applovin is initialized");


        }

        public string GetAdmobAdUnitId()
        {
            return "ADMOB_INTERSTITIAL_AD_UNIT_ID";
        }

        public string GetAdmobRewardedAdUnitId()
        {
            return "ADMOB_REWARDED_AD_UNIT_ID";
        }

        /// <summary>
        /// Creates the interstitial for the fixed unit ID and hooks the events of the shared
        /// rewarded-video singleton; it must run before any AdMob preload or show call, and each
        /// call adds the handlers again.
        /// </summary>
        public void InitializeAdmob()
        {
            //Interstitial
            adMobInterstitialAd = new InterstitialAd(GetAdmobAdUnitId());
            //Rewarded
            adMobRewardBasedVideoAd = RewardBasedVideoAd.Instance;
            adMobRewardBasedVideoAd.OnAdRewarded += this.HandleAdMobRewardBasedVideoRewarded;
            adMobRewardBasedVideoAd.OnAdStarted += this.HandleAdMobRewardBasedVideoStarted;
            adMobRewardBasedVideoAd.OnAdOpening += this.HandleAdMobRewardBasedVideoOpened;
            adMobRewardBasedVideoAd.OnAdLoaded += this.HandleAdMobRewardBasedVideoLoaded;
            adMobRewardBasedVideoAd.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        }


        //Preload ads
        public void PreloadAds()
        {
            // One try covers a whole branch, so an exception from one network skips the preloads
            // listed after it, and the error is only logged.
            try
            {
                if (AppClient.StoreType == AppClient.amazon)
                {


                    PreloadChartboostInterstitials();
                    Debug.Log("Start PreloadChartboostInterstitials");
                    PreloadApplovinInterstitials();
                    Debug.Log("Start PreloadApplovinInterstitials");
                    PreloadVungleInterstitials();
                    Debug.Log("Start PreloadVungleInterstitials");
                }
                else
                if (AppClient.StoreType == AppClient.ios)
                {
                    PreloadChartboostInterstitials();
                    Debug.Log("Start PreloadChartboostInterstitials");
                    
                    PreloadApplovinInterstitials();
                    Debug.Log("Start PreloadApplovinInterstitials");
                }
                else
                if (AppClient.StoreType == AppClient.googleplay)
                {
                    PreloadChartboostInterstitials();
                    PreloadApplovinInterstitials();
                    Debug.Log("Start PreloadChartboostInterstitials");
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("Unable to preload interstitial ads:"+ex.Message);
            }
        }


        public void PreloadRewardedAds()
        {
            try
            {
                // Requests rewarded video from Chartboost and AppLovin for each of the three
                // stores; this also runs after every Chartboost completion.
                if (AppClient.StoreType == AppClient.amazon)
                {
                    PreloadChartboostRewardedAds();
                    PreloadApplovinRewardedAds();
                }
                else
                if (AppClient.StoreType == AppClient.ios)
                {
                    PreloadChartboostRewardedAds();
                    PreloadApplovinRewardedAds();
                }
                else
                if (AppClient.StoreType == AppClient.googleplay)
                {
                    PreloadChartboostRewardedAds();
                    PreloadApplovinRewardedAds();
                }
            }
            catch (System.Exception)
            {
                Debug.Log("Unable to preload reward ads");
            }
        }


        
        //Added Non Rewarded ads

        public void ShowNonRewardedAds()
        {
        }


        /// <summary>
        /// Returns true as soon as one network starts an interstitial. For example, on Amazon with
        /// a count of 3 and intertitialIndex 1, AppLovin in slot 1 has nothing cached and returns
        /// false, so the index becomes 2; Vungle in slot 2 plays, so the index becomes (2+1)%3 = 0
        /// and the next call starts with Chartboost. If every slot fails, the index goes full
        /// circle back to its starting value.
        /// </summary>
        public bool ShowInterstitials(string name = null)
        {
            try
            {
                double spent = UserController.Instance.User.player.spent;
                // Any spend above zero returns false here, before any preload or network call.
                if (spent > 0)
                {
                    return false;
                }
                Debug.Log("Show interstitials is clicked");
                try
                {
                    // Preloading on every call asks the empty networks to cache, so a network that
                    // misses now can succeed on a later call.
                    PreloadAds();
                }
                catch
                {
                    Debug.Log("Unable to preload ads");
                }
                for (int i = 0; i < initializedAdsCount; i++)
                {
                    // The name reaches every network; the AppLovin and Vungle functions look it up
                    // in their maps, so a null or unknown name makes them throw internally and
                    // return false.
                    if (intertitialsDict[intertitialIndex](name))
                    {
                        Debug.Log("I am displaying ads from " + intertitialIndex);
                        intertitialIndex = (intertitialIndex + 1) % initializedAdsCount;
                        return true;
                    }
                    intertitialIndex = (intertitialIndex + 1) % initializedAdsCount;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                Debug.Log("Unable to show interstials");
            }


            return false;

        }

        /// <summary>
        /// On Amazon and iOS this is true when either AppLovin or Chartboost has a rewarded ad
        /// ready, and on Google Play only Chartboost is checked; other stores and any exception
        /// give false.
        /// </summary>
        public bool CanShowRewardedVideo()
        {
            double spent = UserController.Instance.User.player.spent;
            if (spent > 0)
            {
                return false;
            }

            try
            {
                if (AppClient.StoreType == AppClient.amazon)
                {
                    return AppLovin.IsIncentInterstitialReady(null) || Chartboost.hasRewardedVideo(CBLocation.Default);
                }
                else
                if (AppClient.StoreType == AppClient.googleplay)
                {
                    return Chartboost.hasRewardedVideo(CBLocation.Default);
                }
                else
                if (AppClient.StoreType == AppClient.ios)
                {
                    return AppLovin.IsIncentInterstitialReady(null) || Chartboost.hasRewardedVideo(CBLocation.Default);
                }
                return false;
            }
            catch
            {
                Debug.Log("I have error when verifying if I can show ads");
                return false;
            }



        }



        /// <summary>
        /// Tries up to initializedAdsCount slots from rewardIndex and stops at the first network
        /// that starts a video; the reward is granted later by that network's completion callback,
        /// not here.
        /// </summary>
        public void ShowRewardedVideo()
        {
            this.CanShowRewardedVideo();

            for (int i = 0; i < initializedAdsCount; i++)
            {
                if (rewardsDict[rewardIndex]())
                {
                    Debug.Log("I am displaying ads from " + rewardIndex);
                    rewardIndex = (rewardIndex + 1) % initializedAdsCount;
                    return;
                }
                rewardIndex = (rewardIndex + 1) % initializedAdsCount;
            }
        }







        public void PreloadAdmobInterstitials()
        {
            // A load request is sent only when no interstitial is loaded.
            if (!adMobInterstitialAd.IsLoaded())
            {
                AdRequest requestInterstitial = new AdRequest.Builder().Build();
                adMobInterstitialAd.LoadAd(requestInterstitial);
            }
        }

        /// <summary>
        /// Logs the view and shows a loaded interstitial; otherwise it starts a load and returns
        /// false so the rotation can try another network.
        /// </summary>
        public bool ShowAdmobInterstitials(string name = null)
        {
            Debug.Log("adMobInterstitialAd is initialized:");
            try
            {
                if (adMobInterstitialAd.IsLoaded())
                {
                    //Log Ads
                    AnalyticsManager.LogAds(InterstitialAdViewEvent, admobName);
                    //Show
                    adMobInterstitialAd.Show();
                    Debug.Log("admob is played");
                    return true;
                }

                AdRequest interstitialRequest = new AdRequest.Builder().Build();
                adMobInterstitialAd.LoadAd(interstitialRequest);
                return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Requests a video for the rewarded unit ID only when none is loaded; the reward handler
        /// calls this again so that the next video gets loaded.
        /// </summary>
        public void PreloadAdmobRewardedAds()
        {
            Debug.Log("adMobRewardBasedVideoAd is initialized:");
            if (!adMobRewardBasedVideoAd.IsLoaded())
            {
                Debug.Log("adMobRewardBasedVideoAd is preloading:");
                AdRequest request = new AdRequest.Builder().Build();
                adMobRewardBasedVideoAd.LoadAd(request, GetAdmobRewardedAdUnitId());
            }
        }

        /// <summary>
        /// Always reports that no ad was shown, so the rotation moves past this slot.
        /// </summary>
        public bool ShowVungleRewardedAds()
        {
            return false;
        }

        /// <summary>
        /// Logs the view and shows a loaded video; on a miss it requests a load and returns false,
        /// and any exception, such as the fields still being null, also gives false.
        /// </summary>
        public bool ShowAdmobRewardedAds()
        {
            try
            {
                Debug.Log("adMobRewardBasedVideoAd is initialized:");
                if (adMobRewardBasedVideoAd.IsLoaded())
                {
                    //Log Ads
                    
                    AnalyticsManager.LogAds(RewardedAdViewEvent, admobName);
                    //Show ads
                    adMobRewardBasedVideoAd.Show();
                    return true;
                }
                AdRequest request = new AdRequest.Builder().Build();
                adMobRewardBasedVideoAd.LoadAd(request, GetAdmobAdUnitId());
                return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Walks every zone in applovinPlacementMap and requests only those without a preloaded
        /// interstitial; with an empty map it does nothing.
        /// </summary>
        public void PreloadApplovinInterstitials()
        {
            foreach (var item in applovinPlacementMap)
            {
                if (!AppLovin.HasPreloadedInterstitial(item.Value))
                {
                    AppLovin.PreloadInterstitial(item.Value);
                }
            }

        }

        //Interstitial
        public bool ShowApplovinInterstitials(string name = null)
        {
            //Check if the applovin is ready
            try
            {
                // The Dictionary indexer throws on a null or missing name, and the catch below
                // turns that into false.
                string placementID = applovinPlacementMap[name];
                Debug.Log("Applovin is initialized:");
                if (AppLovin.HasPreloadedInterstitial(placementID))
                {
                    //Check if the applovin is ready
                    Debug.Log("Interstitial is ready");
                    AnalyticsManager.LogAds(InterstitialAdViewEvent, applovinName);
                    //Added Placement ID
                    AppLovin.ShowInterstitialForZoneId(placementID);
                    Debug.Log("applovin is played");
                    return true;

                }
                else
                {
                    //Check if the applovin is ready
                    Debug.Log("Interstitial is preloading...");
                    // On a miss the same zone is queued for loading, so a later call can show it.
                    AppLovin.PreloadInterstitial(placementID);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the default rewarded zone, passed as null, and returns early when an ad is already
        /// ready.
        /// </summary>
        public void PreloadApplovinRewardedAds()
        {
            if (AppLovin.IsIncentInterstitialReady(null))
            {
                Debug.Log("Reward ads is ready");
                return;
            }
            Debug.Log("Reward ads is not ready");
            AppLovin.LoadRewardedInterstitial(null);

       
        }

        /// <summary>
        /// The reward is granted later, when an event containing REWARDAPPROVEDINFO reaches
        /// onAppLovinEventReceived.
        /// </summary>
        public bool ShowApplovinRewardedAds()
        {
            try
            {
                if (AppLovin.IsIncentInterstitialReady(null))
                {
                    
                    Debug.Log("Applovin Reward ads is ready");
                    //Log ads
                    AnalyticsManager.LogAds(RewardedAdViewEvent, applovinName);
                    //Show ads
                    AppLovin.ShowRewardedInterstitial();
                    return true;
                }
                else
                {
                    Debug.Log("Applovin Reward ads is not ready");
                    AppLovin.LoadRewardedInterstitial(null);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public void PreloadChartboostInterstitials()
        {
            // Caches whichever of the three fixed locations has no interstitial yet.
            if (!Chartboost.hasInterstitial(CBLocation.HomeScreen))
            {
                Chartboost.cacheInterstitial(CBLocation.HomeScreen);
            }
            if (!Chartboost.hasInterstitial(CBLocation.GameScreen))
            {
                Chartboost.cacheInterstitial(CBLocation.GameScreen);
            }
            if (!Chartboost.hasInterstitial(CBLocation.LevelComplete))
            {
                Chartboost.cacheInterstitial(CBLocation.LevelComplete);
            }
        }


        public bool ShowChartboostInterstitials(string name = null)
        {
            try
            {
                Debug.Log("Name location is:" + name);
                // The logical name goes straight to CBLocation.locationFromName; on a miss that
                // location is cached and false is returned.
                CBLocation cbLoc = CBLocation.locationFromName(name);

                if (!Chartboost.hasInterstitial(cbLoc))
                {
                    Chartboost.cacheInterstitial(cbLoc);
                    return false;
                }
                else
                {
                    Chartboost.showInterstitial(cbLoc);
                    //Log ads
                    AnalyticsManager.LogAds(InterstitialAdViewEvent, chartboostName);
                    Debug.Log("chartboost is played");
                    return true;
                }
            }
            catch
            {
                return false;
            }
            
        }
        public void PreloadChartboostRewardedAds()
        {
            // All Chartboost rewarded video uses CBLocation.Default, the same location that
            // CanShowRewardedVideo checks.
            if (!Chartboost.hasRewardedVideo(CBLocation.Default))
            {
                Chartboost.cacheRewardedVideo(CBLocation.Default);
            }
        }
        public bool ShowChartboostRewardedAds()
        {
            try
            {
                Debug.Log("ShowChartboostRewardedAds:" + Chartboost.hasRewardedVideo(CBLocation.Default));
                // The reward arrives later through didCompleteChartboostRewardedVideo.
                if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                {
                    Chartboost.cacheRewardedVideo(CBLocation.Default);
                    return false;
                }
                else
                {
                    
                    AnalyticsManager.LogAds(RewardedAdViewEvent, chartboostName);
                    Chartboost.showRewardedVideo(CBLocation.Default);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            

        }

        /// <summary>
        /// Subscribed in InitializeChartboost; location and reward are not read, because the chips
        /// come from the server through GrantAdsReward, and PreloadRewardedAds then requests the
        /// next videos from Chartboost and AppLovin.
        /// </summary>
        void didCompleteChartboostRewardedVideo(CBLocation location, int reward)
        {
            Debug.Log("didCompleteChartboostRewardedVideo");
            AnalyticsManager.LogAds(RewardedAdViewCompletedEvent, chartboostName);
            GrantAdsReward();
            PreloadRewardedAds();
        }

        public void PreloadVungleInterstitials()
        {

            // Requests all three placements on every call, without first checking availability as
            // the other preload methods do.
            Vungle.loadAd(vunglePlacementMap[LaunchScreen]);
            Vungle.loadAd(vunglePlacementMap[LobbyScreen]);
            Vungle.loadAd(vunglePlacementMap[LevelUp3]);
        }

        //Vungle Ads
        public bool ShowVungleInterstitials(string name = null)
        {
            try
            {
                Debug.Log("Showing vungle ads:"+name);
                // A null or unknown name throws here and the catch returns false; on a miss the
                // placement is loaded for a later call.
                string placementID = vunglePlacementMap[name];
                if (!Vungle.isAdvertAvailable(placementID))
                {
                    Debug.Log("Showing vungle ads:Not ready. Tring to download");
                    Vungle.loadAd(placementID);
                    return false;
                }
                else
                {
                    Vungle.playAd(placementID);
                    //Log ads
                    AnalyticsManager.LogAds(InterstitialAdViewEvent, vungleName);
                    Debug.Log("Vungle is played");
                    return true;
                }
            }
            catch
            {
                return false;
            }

        }


        public void GrantAdsReward()
        {
            // Sends an empty request body; the callback runs when the server replies, after the
            // show call has already returned.
            PomeloConnector.Instance.Execute(AppClient.GetUserAdsAwardRoute, new JsonObject(), delegate (JsonObject data)
            {
                HourlyAward adsAward = JsonHelper.DeserializeObject<HourlyAward>(data);
                PlayerDataManager.Instance.DisplayPurchasePopup(adsAward.awardChips, 2f);

                // The user is updated before the chips text is refreshed, so the text reads the
                // new balance.
                UserController.Instance.UpdateUser(adsAward.user);
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, 2f, true);

            });
        }


        void onAppLovinEventReceived(string ev)
        {
            // Events are matched in two independent chains, interstitial first and rewarded
            // second, so one string is tested against both, and within a chain the first match
            // wins. All tests are substring tests except LOADINTERFAILED, which must match
            // exactly. For example, an event containing REWARDAPPROVEDINFO grants chips, logs
            // completion and requests the next rewarded ad, and a HIDDENINTER or HIDDENREWARDED
            // event requests a fresh ad of that kind.
            if (ev.Contains("DISPLAYEDINTER"))
            {
               AddLog("AppLovin Shown");
            }
            else if (ev.Contains("HIDDENINTER"))
            {
                // The interstitial ad we are showing has been closed.
                // Lets make sure that we load a fresh interstitial to show at a later time.
                AppLovin.PreloadInterstitial();
            }
            else if (ev.Contains("LOADEDINTER"))
            {
                AddLog("AppLovin interstitial ad was successfully loaded");
            }
            else if (ev.Equals("LOADINTERFAILED"))
            {
                AddLog("AppLovin interstitial ad failed to load.");
            }

            if (ev.Contains("REWARDAPPROVEDINFO"))
            {
                AddLog("didCompleteRewardedVideo");
                GrantAdsReward();
                AnalyticsManager.LogAds(RewardedAdViewCompletedEvent, applovinName);
                PreloadApplovinRewardedAds();
            }
            else  if (ev.Contains("LOADEDREWARDED"))
            {
               AddLog("AppLovin didCacheRewardedVideo: ");
            }
            else if (ev.Contains("LOADREWARDEDFAILED"))
            {
               AddLog("AppLovin didFailToLoadRewardedVideo");
            }
            else if (ev.Contains("HIDDENREWARDED"))
            {
               AppLovin.LoadRewardedInterstitial();
            }

        }


    #region Admob Rewarded ad callback handlers


        private void HandleRewardBasedVideoFailedToLoad(object sender, EventArgs args)
        {
            Debug.Log("Admob ads HandleRewardBasedVideoFailedToLoad");
        }

        //Reward Ad Callback
   
        private void HandleAdMobRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            Debug.Log("Admob ads HandleAdMobRewardBasedVideoLoaded");
        }


        /// <summary>
        /// The Reward argument is not read; the chips come from the server, and the next rewarded
        /// video is then requested.
        /// </summary>
        private void HandleAdMobRewardBasedVideoRewarded(object sender, Reward args)
        {
            Debug.Log("Admob ads reward was triggered");
            GrantAdsReward();
            AnalyticsManager.LogAds(RewardedAdViewCompletedEvent, admobName);
            this.PreloadAdmobRewardedAds();
        }

        private void HandleAdMobRewardBasedVideoStarted(object sender, EventArgs args)
        {
            Debug.Log("Admob ads reward was started");
        }

        private void HandleAdMobRewardBasedVideoOpened(object sender, EventArgs args)
        {
            Debug.Log("Admob ads reward was opened");
        }

        
  #endregion

        // A helper function for logging.
        void AddLog(string text)
        {
			Debug.Log(text);
        }
    }
}

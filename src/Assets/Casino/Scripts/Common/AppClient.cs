/*
 * Holds the client's fixed settings as public static fields that any class can read or change at
 * run time: the target store, server and asset endpoints, Facebook Graph API URL templates and the
 * route strings that name server handlers. SceneManager passes GetEconomyRoute to PomeloConnector
 * and AssetBundleURI to AssetBundleManager. EconomyController, UserController and SceneManager
 * branch on StoreType. None of the fields is readonly, so a value changed anywhere is seen by
 * every later reader.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Common
{
    public class AppClient
    {
        public static string EconomyVersion = "1.0.0";
        public static int ServerVersion = 100;
        public static string AppVersion = "1.0.3";
        public static string Platform = "android";

        /// <summary>
        /// These are the store names that StoreType is compared against, and EconomyController
        /// matches them exactly against promote entry names, so they must equal the names used in
        /// the economy data.
        /// </summary>
        public static string ios = "ios";
        public static string googleplay = "googleplay";
        public static string amazon = "amazon";
        /// <summary>
        /// Other code compares StoreType with == or Equals, which compare string contents. Any
        /// value other than googleplay selects the second address in the two URI getters below.
        /// </summary>
        public static string StoreType = googleplay;


        //Url path
        public static string GatewayRoute = "gate.gateHandler.queryEntry";
        public static string ConnectorLoginRoute = "connector.entryHandler.login";
        public static string ConnectorTokenLoginRoute = "connector.entryHandler.tokenLogin";
        public static string GatewayEndpoint = "127.0.0.1:3014";
        public static string HttpGatewayEndpoint = "http://203.0.113.10:5001/gateway";

        /// <summary>
        /// Returns one privacy address for the Google Play build and a single shared address for
        /// every other store type.
        /// </summary>
        public static string GetPrivacyURI()
        {
            if (StoreType == googleplay)
            {
                return "https://www.studio.example/privacy-policy";
            }
            return "https://sites.google.com/view/app-privacy-policy/home";
        }

        public static string GetTermOfServiceURI()
        {
            if (StoreType == googleplay)
            {
                return "https://www.studio.example/terms-of-service";
            }
            return "https://sites.google.com/view/app-terms-of-service/home";
        }
        
        public static string GetNotificationRoute = "user.notificationHandler.getServerNotes";

        public static string GetEconomyRoute = "slot.economyHandler.getEconomy";


        //User award
        public static string GetUserDailyAwardRoute = "user.awardHandler.getUserDailyAward";

        public static string GetUserHourlyAwardRoute = "user.awardHandler.getUserHourlyAward";

        public static string GetUserStoreAwardRoute = "user.awardHandler.getUserStoreAward";

        public static string GetUserAdsAwardRoute = "user.awardHandler.getUserAdsAward";

        public static string GetUserLevelAwardRoute = "user.awardHandler.getUserLevelAward";

        public static string GetUserRatingAwardRoute = "user.awardHandler.getUserRatingAward";


        //VIP
        public static string VipOverview = "user.purchaseHandler.vipOverview";


        //LeaderBoard
        public static string GetLeaderboardRoute = "user.leaderboardHandler.getLeaderboard";

        public static string ListShopGoods = "user.purchaseHandler.listShopGoods";

        public static string PurchaseRoute = "user.purchaseHandler.purchase";

        //purchase_festival route routes
        public static string ListFestivalShop = "user.purchaseHandler.listFestivalShop";
        public static string FestivalPurchaseRoute = "user.purchaseHandler.festivalPurchase";

        //timely sale for lobbypage
        public static string ListTimelyOfferV2 = "user.purchaseHandler.listTimelyOfferV2";
        public static string TimelyOfferV2Route = "user.purchaseHandler.timelyOfferV2";

        public static string BigWinWHeelPurchaseRoute = "user.purchaseHandler.bigWinPurchase";
        public static string PbwPurchaseRoute = "user.purchaseHandler.pbwPurchase";
        public static string TestPbwPurchaseRoute = "user.purchaseHandler.testpbwPurchase";
        public static string GetClientPbwWheelRoute = "user.purchaseHandler.getClientPbwWheel";

        public static string SlotSpinRoute = "slot.slotHandler.spin";
        public static string SlotAddChipsRoute = "slot.slotHandler.addChips";
        public static string SlotGetProgressiveBonus = "slot.slotHandler.getProgressiveBonus";
        public static string SlotGetJackpotBonus = "slot.slotHandler.getJackpotBonus";
        public static string SlotGetAllJackPotBonus = "slot.slotHandler.getAllJackPotBonus";
        public static string SlotGetChallengeRoute = "slot.slotHandler.getChallenge";


        public static string TournamentStartRoute = "user.tournamentHandler.startPeriod";
        public static string TournamentCurrentRankByIdRoute = "user.tournamentHandler.currentRankById";
        public static string TournamentCompleteRoute = "user.tournamentHandler.completedRank";

        /// <summary>
        /// These are filled with string.Format: {0} is the Facebook user id and, in the templates
        /// that take a token, {1} is the access token, as LoadFacebookProfile does.
        /// </summary>
        public static string FacebookProfilePicApi = "https://graph.facebook.com/{0}/picture?type=small";
        public static string FacebookProfileApi = "https://graph.facebook.com/{0}?access_token={1}";
        public static string FacebookShareApi =
            "https://graph.facebook.com/{0}/feed?access_token={1}&link=testsupport.example";

        /// <summary>
        /// SceneManager.Initialize hands this base address to
        /// AssetBundleManager.SetSourceAssetBundleURL before any bundle is loaded.
        /// </summary>
        public static string AssetBundleURI = "https://assets.example/assetbundle/v6/";
        public static string PlayTableURI = "https://assets.example/playtable/v2/";
    }
}

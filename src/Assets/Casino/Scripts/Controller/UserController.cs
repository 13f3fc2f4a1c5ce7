/*
 * Holds the signed-in player's session. The server token, Facebook id, access token and its expiry
 * are saved to Storage and read back in Start, so SceneManager's first Update can choose between
 * the Login scene and a token relogin. RegisterUser takes the login reply, saves the session and,
 * for Facebook accounts, fetches the profile picture and first name from the Graph API. UpdateUser
 * merges later server snapshots into the existing User. The remaining methods decide ad and
 * rating-prompt eligibility from spending, account age and stored timestamps.
 */
using System;
using System.Collections;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;

namespace Assets.Casino.Scripts.Controller
{
    public class UserController : MonoBehaviour
    {
        public string FirstName = "";
        public string DeviceId;
        public string FacebookAccessToken;
        public string FacebookAccessTokenExpireTime;
        public string FacebookId;

        public Sprite facebookUserSprite;

        /// <summary>
        /// These are the Storage keys; renaming one leaves values saved under the old key unread on
        /// the next launch.
        /// </summary>
        private const string _FacebookAccessTokenString = "User_FacebookAccessToken";
        private const string _FacebookAccessTokenExpireTimeString = "User_FacebookAccessTokenExpireTime";
        private const string _FacebookIdString = "User_FacebookId";
        private const string _TokenString = "User_Token";
        private const string _buildVersionString = "Build_Version";
        private const string _lastCancelRating = "Last_Cancel_Rating";


        public string Token;

        public User User { get; private set; }

        /// <summary>
        /// Start sets this to 2, and SceneManager.EnterSceneAsync decrements it each time a scene
        /// other than Loading, Lobby, Login or Init is entered.
        /// </summary>
        public int EnterSlotCount;

        public static UserController Instance { get; private set; }

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);
            Instance.DeviceId = SystemInfo.deviceUniqueIdentifier;
        }

        // Use this for initialization
        void Start()
        {
            EnterSlotCount = 2;
            bool loginDataLoaded = LoadFromStorage();
            Debug.Log("Facebook id:" + FacebookId);
            if (loginDataLoaded)
            {
                Debug.Log("Login data from storage success");
            }
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void SaveToStorage()
        {
            Debug.Log("Save user data to storage");
            // The four saves and Persist run inside one delegate handed to
            // Dispatcher.Instance.Invoke, so the write happens when the dispatcher runs that
            // delegate, not necessarily before this method returns.
            Dispatcher.Instance.Invoke(() =>
            {
                Storage.Instance.Save(_FacebookIdString, FacebookId);
                Storage.Instance.Save(_FacebookAccessTokenString, FacebookAccessToken);
                Storage.Instance.Save(_FacebookAccessTokenExpireTimeString, FacebookAccessTokenExpireTime);
                Storage.Instance.Save(_TokenString, Token);
                Storage.Instance.Persist();
                Debug.Log("Complete!");
            });
        }

        public bool LoadFromStorage()
        {
            FacebookId = Storage.Instance.Get(_FacebookIdString);
            FacebookAccessToken = Storage.Instance.Get(_FacebookAccessTokenString);
            FacebookAccessTokenExpireTime = Storage.Instance.Get(_FacebookAccessTokenExpireTimeString);
            Token = Storage.Instance.Get(_TokenString);
            // Only a stored token counts as a restorable session; the Facebook fields may be
            // empty.
            return !string.IsNullOrEmpty(Token);
        }

        /// <summary>
        /// Copies only the award timestamps and the player's level, exp, chips, vip and spent into
        /// the existing objects. User must already be set by RegisterUser, and every other field
        /// keeps its old value.
        /// </summary>
        public void UpdateUser(User newUser)
        {
            User.awardTimeStamps.lastDailyAwardTimeStamp = newUser.awardTimeStamps.lastDailyAwardTimeStamp;
            User.awardTimeStamps.lastHourlyAwardTimeStamp = newUser.awardTimeStamps.lastHourlyAwardTimeStamp;
            User.awardTimeStamps.lastStoreAwardTimeStamp = newUser.awardTimeStamps.lastStoreAwardTimeStamp;
            User.awardTimeStamps.lastRatingAwardTimeStamp = newUser.awardTimeStamps.lastRatingAwardTimeStamp;


            User.player.level = newUser.player.level;
            User.player.exp = newUser.player.exp;
            User.player.chips = newUser.player.chips;
            User.player.vip = newUser.player.vip;
            User.player.spent = newUser.player.spent;
        }

        public void RegisterUser(JsonObject data)
        {
            User = JsonHelper.DeserializeObject<User>(data["user"]);
            Token = data["token"].ToString();
            // Saving here makes the new token available for the token relogin on the next launch.
            SaveToStorage();
            if (!string.IsNullOrEmpty(FacebookId))
            {
                StartCoroutine(LoadFacebookProfilePic());
                StartCoroutine(LoadFacebookProfile());
            }
        }

        IEnumerator LoadFacebookProfilePic()
        {
            Debug.Log("Start getting profile pic");
            string url = string.Format(AppClient.FacebookProfilePicApi, Instance.FacebookId);
            WWW www = new WWW(url);
            // LoadImageIntoTexture replaces this texture's size and pixels with the downloaded
            // image, so 128 by 128 is only the starting size.
            Texture2D textFb2 = new Texture2D(128, 128, TextureFormat.ARGB32, false);
            yield return www;
            www.LoadImageIntoTexture(textFb2);
            facebookUserSprite = Sprite.Create(textFb2, new Rect(0, 0, textFb2.width, textFb2.height), new Vector2(0, 0));
        }

        IEnumerator LoadFacebookProfile()
        {
            string url = string.Format(AppClient.FacebookProfileApi, Instance.FacebookId, Instance.FacebookAccessToken);
            WWW www = new WWW(url);
            yield return www;
            string str = www.text;
            Debug.Log(str);

            FacebookProfileObj profile = JsonConvert.DeserializeObject<FacebookProfileObj>(str);
            // The first name is the text before the first space, so "Ann Lee" gives "Ann", and a
            // one-word name is used whole.
            int spaceIndex = profile.Name.IndexOf(" ");
            FirstName = spaceIndex >= 0 ? profile.Name.Substring(0, spaceIndex) : profile.Name;
        }

        public void ClearUser()
        {
            // Saving empty values makes LoadFromStorage return false on the next launch, so
            // SceneManager then opens the Login scene.
            Token = "";
            FacebookAccessToken = "";
            FacebookId = "";
            FacebookAccessTokenExpireTime = "";
            SaveToStorage();
        }
        
        /// <summary>
        /// The first check that applies decides the result. Any spending hides ads, and missing
        /// settings show them. The store picks googleplayAds unless StoreType is amazon or ios.
        /// With firstTimeOnThatDay set, disableLobbyAds hides ads on any day. Account days 0, 1 and
        /// 2 then apply their own flags, and from day 3 on ads are shown.
        /// </summary>
        public bool CanUserSeeAds(bool firstTimeOnThatDay = false)
        {
            if (User.player.spent > 0)
                return false;
            int n = GetFisrtNDays();
            if (EconomyController.Instance.Economy.adsSettings == null)
                return true;
            DailyAdsSettings ads = EconomyController.Instance.Economy.adsSettings.googleplayAds;
            if (AppClient.StoreType == AppClient.amazon)
            {
                ads = EconomyController.Instance.Economy.adsSettings.amazonAds;
            }
            if (AppClient.StoreType == AppClient.ios)
            {
                ads = EconomyController.Instance.Economy.adsSettings.iosAds;
            }
            if (ads == null)
                return true;
            if (firstTimeOnThatDay && ads.disableLobbyAds)
                return false;
            if (n == 0)
            {   
                if (ads.disableDay1Ads)
                    return false;
                if (firstTimeOnThatDay && ads.disableDay1LobbyAds)
                    return false;
            }
            else if (n == 1)
            {   
                if (ads.disableDay2Ads)
                    return false;
                if (firstTimeOnThatDay && ads.disableDay2LobbyAds)
                    return false;
            }
            else if (n == 2)
            {   
                if (ads.disableDay3Ads)
                    return false;
                if (firstTimeOnThatDay && ads.disableDay3LobbyAds)
                    return false;
            }
            return true;
        }

        public int GetFisrtNDays()
        {
            // TimeSpan.Days drops partial days, so an account created 47 hours ago is on day 1.
            var createAt = JsonHelper.ConvertJsonStringToDateTime(User.createdDateTime);
            return (DateTime.UtcNow - createAt).Days;
        }

        public bool CanRateApp()
        {
            Debug.Log("************************************I am evaluated***************************");
            var lastRatingTime = JsonHelper.ConvertJsonStringToDateTime(User.awardTimeStamps.lastRatingAwardTimeStamp);
            Debug.Log("Last rating is:" + lastRatingTime);
            Debug.Log("Utc Now is:" + DateTime.UtcNow);
            


            // RateAppComplete stores the build version, so once the player has rated, the prompt
            // stays hidden until Application.version changes.
            var storedBuildVersion = Storage.Instance.Get(_buildVersionString);
            Debug.Log("Stored Build Version:" + storedBuildVersion+"." );
            Debug.Log("Build Version:" + Application.version + ".");


            var lastCancelRatingString = Storage.Instance.Get(_lastCancelRating);
            var lastCancelRatingStringIsNull = string.IsNullOrEmpty(lastCancelRatingString);

            if (!lastCancelRatingStringIsNull)
            {
                var lastCancelRatingTime = Convert.ToDateTime(lastCancelRatingString);
                Debug.Log("Last cancel rate time:" + lastCancelRatingTime);
                // From here the flag means the cancel no longer blocks the prompt. A cancel 10
                // days ago gives false, a cancel 30 days ago gives true, and no stored cancel
                // leaves it true.
                lastCancelRatingStringIsNull = (DateTime.UtcNow - lastCancelRatingTime) >= TimeSpan.FromDays(24);
            }
            
            // All three conditions must hold: at least 24 hours since the last rating award, a
            // build other than the one last rated, and no cancel within the last 24 days.
            return (DateTime.UtcNow - lastRatingTime) >= TimeSpan.FromHours(24) && !Application.version.Equals(storedBuildVersion) && lastCancelRatingStringIsNull;
        }

        public void RateAppComplete()
        {
            Storage.Instance.Save(_buildVersionString, Application.version);
        }

        public void CancelRate()
        {
            Storage.Instance.Save(_lastCancelRating, Convert.ToString(DateTime.UtcNow));
        }
    }
}

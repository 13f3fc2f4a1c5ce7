/*
 * Sends gameplay, purchase, login and ad events to Unity Analytics, the Facebook SDK, or both,
 * through stateless static methods that share only one key constant. Every Facebook call is
 * guarded by FB.IsInitialized, so events logged before the SDK is ready are skipped by this code.
 * Unity Analytics calls have no such guard and are always sent.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.Analytics;

namespace Assets.Casino.Scripts.Global
{
    public class AnalyticsManager
    {
        /// <summary>
        /// Parameter key under which LogAds records the ad network name in the Facebook event.
        /// </summary>
        private const string Adnetwork_name = "adnetwork_name";

        public static void LogCompletedPurchase(long chips, string bundleName, string storeType)
        {
            // Purchases go only to Unity Analytics, and the PPU flag is always true.
            Analytics.CustomEvent("CompletedPurchase", new Dictionary<string, object>
            {
                {"chips", chips},
                {"storeType", storeType},
                {"bundleName", bundleName},
                {"PPU", true}           
            });            
        }

        public static void LogLevelUp(int level)
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                    "fb_mobile_level_achieved",
                    parameters: new Dictionary<string, object>
                    {
                        {"fb_level", level}
                    }
                );

                // A call with level 5 sends two Facebook events, the standard level event plus
                // this milestone; any other level sends one.
                if (level == 5)
                {
                    FB.LogAppEvent(
                        "Level5_achieved"
                    );
                }
            }
        }

        public static void LogEvent(string name)
        {
            if (FB.IsInitialized)
            {
                // The caller's name is used as the event name, with no parameters.
                FB.LogAppEvent(name);
            }
        }

        public static void LogPresentOffer(string goodId, string offerType,
            double goodPrice)
        {
            if (FB.IsInitialized)
            {
                // Quantity is fixed at 1, so each call records one offer shown.
                FB.LogAppEvent(
                    "present_offer",
                    parameters: new Dictionary<string, object>
                    {
                        {"quantity", 1},
                        {"goodId", goodId},
                        {"offerType", offerType},
                        {"price", goodPrice}
                    }
                );
            }
        }

        public static void LogSelectContent(string gameName)
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                    "fb_mobile_content_view",
                    parameters: new Dictionary<string, object>
                    {
                        {"slot", gameName},
                    }
                );
            }
        }

        public static void LogUnpauseApp()
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                    "unpause_app"
                );
            }
        }

        public static void LogLogin(bool isFacebook)
        {
            // The same Facebook or Guest string is sent to both services, and this Unity event is
            // sent even when Facebook is not initialized.
            Analytics.CustomEvent("Login", new Dictionary<string, object>
            {
                {"loginType", isFacebook ? "Facebook" : "Guest"}
            });

            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                    "login",
                    parameters: new Dictionary<string, object>
                    {
                        {"sign_up_method", isFacebook ? "Facebook" : "Guest"}
                    }
                );
            }
        }

        public static void LogBonus(string bonusType, long chips)
        {
            // Count is fixed at 1 for each call.
            Analytics.CustomEvent("Bonus", new Dictionary<string, object>
            {
                {"bonusType", bonusType},
                {"chips", chips},
                {"count", 1}
            });
        }

        public static void LogAds(string type, string network_name)
        {
            if (FB.IsInitialized)
            {
                // The caller's ad type becomes the Facebook event name, with the network name
                // attached.
                FB.LogAppEvent(
                    type,
                    parameters: new Dictionary<string, object>
                    {
                        {Adnetwork_name, network_name}
                    }
                );
            }

            // Unity Analytics gets the same type under a fixed ADS event, without the network
            // name.
            Analytics.CustomEvent("ADS", new Dictionary<string, object>
            {
                {"type", type},
                {"count", 1}
            });
        }

        public static void LogSlotSpin(string SlotID, long totalBet)
        {
            if (FB.IsInitialized)
            {
                // totalBet is passed as the event's value, so a spin with a total bet of 500 logs
                // 500 spent credits.
                FB.LogAppEvent(
                    "fb_mobile_spent_credits",
                    totalBet,
                    new Dictionary<string, object>
                    {
                        {"slotID", SlotID}
                    }
                );

                // A second event with the same slot ID follows, so each spin sends two Facebook
                // events.
                FB.LogAppEvent(
                    "spin",
                    parameters: new Dictionary<string, object>
                    {
                        {"slotID", SlotID}
                    }

                );
            }
        }
    }
}

using System.Collections.Generic;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.PomeloClient;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The setting window; a guest can log in with Facebook from here.
/// </summary>
public class SettingManager : MonoBehaviour
{
    public GameObject FacebookLoginButton;

    /// <summary>
    /// Logs in to Facebook, keeps its id and token in UserController, then logs in to the game
    /// server with them.
    /// </summary>
    public void OnClickFacebookLoginButton()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, result =>
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("Facebook login failed: " + result.Error);
                return;
            }

            AccessToken token = result.AccessToken;
            UserController.Instance.FacebookId = token.UserId;
            UserController.Instance.FacebookAccessToken = token.TokenString;
            UserController.Instance.FacebookAccessTokenExpireTime = token.ExpirationTime.ToString();
            PomeloConnector.Instance.Login(token.UserId, UserController.Instance.DeviceId, token.TokenString);
        });
    }
}

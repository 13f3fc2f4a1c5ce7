using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;

/// <summary>
/// The Login scene, where a player with no stored token starts: a guest logs in with the device id;
/// Facebook goes through the setting window's Facebook login, which keeps the Facebook id and
/// token in UserController before logging in with them.
/// </summary>
public class LoginSceneManager : MonoBehaviour
{
    public void OnClickGuestLoginButton()
    {
        SceneManager.Instance.GeneralClickButtonSound();
        PomeloConnector.Instance.Login("", UserController.Instance.DeviceId, "");
    }

    public void OnClickFacebookLoginButton()
    {
        SceneManager.Instance.GeneralClickButtonSound();
        PlayerDataManager.Instance.settingManager.OnClickFacebookLoginButton();
    }
}

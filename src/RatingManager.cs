using System;
using Assets.Casino.Scripts.Controller;
using UnityEngine;

/// <summary>
/// Asks the player to rate the app. Rating opens the store's rate page and runs OnSubmitClick;
/// declining keeps the prompt away for a while and shows the lobby's rate-us button instead.
/// </summary>
public class RatingManager : MonoBehaviour
{
    public Action OnSubmitClick;

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void OnClickSubmit()
    {
        Application.OpenURL(EconomyController.Instance.GetPromote().rateUrl);
        UserController.Instance.RateAppComplete();
        if (OnSubmitClick != null)
        {
            OnSubmitClick();
        }
        gameObject.SetActive(false);
    }

    public void OnClickCancel()
    {
        UserController.Instance.CancelRate();
        PlayerDataManager.Instance.BeginShowLobbyRateUsButton();
        gameObject.SetActive(false);
    }
}

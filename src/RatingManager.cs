using System;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;

/// <summary>
/// Asks the player to rate the app. Rating opens the store's rate page, collects the rating award
/// and runs OnSubmitClick; declining keeps the prompt away for a while and shows the lobby's
/// rate-us button instead.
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
        PomeloConnector.Instance.Execute(AppClient.GetUserRatingAwardRoute, new JsonObject(), delegate (JsonObject data)
        {
            HourlyAward award = JsonHelper.DeserializeObject<HourlyAward>(data);
            UserController.Instance.UpdateUser(award.user);
            PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, 2f, true);
            PlayerDataManager.Instance.DisplayPurchasePopup(award.awardChips, 2f);
        });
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

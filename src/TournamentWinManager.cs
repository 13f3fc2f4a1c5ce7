/*
 * Shows the prize panel for a top finish. On Collect it reports the award to the server, applies
 * the returned chips and user data, and can share a link on Facebook. The panel is shown by moving
 * winPanel to the origin and hidden by moving it 800 units up, not by deactivating it. A small
 * dictionary maps ranks 1 to 3 to prize sprite names, and keys 4 and 5 to the unchecked and
 * checked box sprites.
 */
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using Facebook.Unity;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWinManager : MonoBehaviour
{
    public Image prizeImage;
    public Image checkBox;
    public Text prizeText;
    public Transform winPanel;
    private bool shareToFacebook;
    private TournamentResult result;
    private long win;
    public AudioSource TournamentWinSound;
    private Dictionary<int, string> dict;
    private bool bInited = false;

    // Use this for initialization
    void Start()
    {
        InitPanel();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Builds the sprite-name table before UpdateCheckBox reads it; bInited lets Show build the
    /// table if it is called before Start.
    /// </summary>
    public void InitPanel()
    {
        winPanel.localPosition = Vector3.zero;
        winPanel.gameObject.SetActive(true);
        shareToFacebook = false;
        
        dict = new Dictionary<int, string>();
        dict[1] = "TournamentResult-first";
        dict[2] = "TournamentResult-second";
        dict[3] = "TournamentResult-third";
        dict[4] = "tick-box";
        dict[5] = "tick-mark";
        UpdateCheckBox();
        bInited = true;
        Debug.Log("Init win panel dict");
    }

    /// <summary>
    /// rank is used as a dictionary key, and ranks 1 to 3 map to prize sprites; a key missing from
    /// the dictionary makes the lookup throw KeyNotFoundException.
    /// </summary>
    public void Show(TournamentResult result, int rank, long win)
    {
        if (!bInited)
        {
            InitPanel();
        }
        TournamentWinSound.Play();
        Debug.Log("Dict:" + dict);
        Debug.Log("Rank:" + rank);
        Sprite sp = Resources.Load<Sprite>(dict[rank]);
        prizeImage.sprite = sp;
        prizeText.text = win.ToString("#,##0");
        // win and result are kept for Collect, which sends them to the server.
        this.win = win;
        winPanel.localPosition = Vector3.zero;
        this.result = result;
    }

    /// <summary>
    /// Hides the panel and sends the award claim; the reply handler shows the awarded chips,
    /// updates the user and animates the chip counter. Sharing runs only when the checkbox is
    /// ticked. If the Facebook SDK is not initialized, the method returns there, before the rating
    /// check.
    /// </summary>
    public void Collect()
    {
        winPanel.localPosition = Vector3.up * 800;
        JsonObject obj = new JsonObject();
        obj["tournamentId"] = result.id;
        obj["awardChips"] = win;
        Debug.Log("Tournament ID is:" + result.id);
        PomeloConnector.Instance.Execute(AppClient.TournamentCompleteRoute, obj, data =>
        {
            HourlyAward res = JsonHelper.DeserializeObject<HourlyAward>(data);
            PlayerDataManager.Instance.DisplayPurchasePopup(res.awardChips, 2f);
            UserController.Instance.UpdateUser(res.user);
            PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, 2f, true);
        });
        if (shareToFacebook)
        {
            Debug.Log("I should share to facebook");
            Promote promote = EconomyController.Instance.GetPromote();
            Debug.Log(promote.fbUrl);
            Debug.Log(promote.fbImg);
            Debug.Log(promote.storeUrl);
            if (!FB.IsInitialized)
            {
                return;
            }

            string tournamentMsg = "I win tournament prize of " + win.ToString("#,##0");
            FB.ShareLink(
                new System.Uri(promote.fbUrl),
                "Come play Fast Hit Slots-My Vegas Slots Casinos!",
                tournamentMsg,
                new System.Uri(promote.fbImg), null);
        }

        if (UserController.Instance.CanRateApp())
        {
            PlayerDataManager.Instance.ratingManager.Open();
        }
    }

    public void ClickCheckbox()
    {
        shareToFacebook = !shareToFacebook;
        UpdateCheckBox();
    }

    /// <summary>
    /// Loads the checked sprite (key 5) when sharing is on, and the unchecked one (key 4)
    /// otherwise.
    /// </summary>
    void UpdateCheckBox()
    {
        if (shareToFacebook)
        {
            Sprite sp1 = Resources.Load<Sprite>(dict[5]);
            checkBox.sprite = sp1;
        }
        else
        {
            Sprite sp2 = Resources.Load<Sprite>(dict[4]);
            checkBox.sprite = sp2;
        }
    }
}

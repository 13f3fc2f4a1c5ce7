/*
 * A lobby tile for one slot game. SetSlotEco binds a SlotEconomy, which sets the scene name, the
 * lock state and the jackpot displayer's data. CheckRemoteDownload runs at Start and from Update,
 * asking SceneManager whether the game's resources are remote and downloaded and switching the
 * download icon and progress bar accordingly. Clicking an unlocked tile loads the game's scene and
 * logs an analytics event. Clicking a locked tile toggles the lock overlay.
 */
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameTypeItem : MonoBehaviour
{
    public string gameName = "DoubleDiamond";
    public IGameTypeJackPot jackpotDisplayer;
    public SlotEconomy slotEconomy;

    DateTime lastGetProgressiveTime = DateTime.UtcNow.AddSeconds(-30);

    float period = 5;//second

    public virtual void Awake()
    {
        // The jackpot displayer is looked up on a child named exactly "JackPotDisplayer". If it is
        // absent, jackpot calls below are skipped.
        Transform trans = this.gameObject.transform.Find("JackPotDisplayer");
        if (trans != null)
        {
            jackpotDisplayer = trans.GetComponent<IGameTypeJackPot>();
        }
        else
        {
            Debug.Log("Jackpot transform is null");
        }
    }

    private void Update()
    {
        try
        {
            // nextActionTime stays 0 in this class, so the download check runs every frame once
            // Time.time passes zero. Exceptions are logged as errors rather than propagated.
            if (Time.time > nextActionTime)
            {
                CheckRemoteDownload();
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    public Image slotImage;
    public Image slotMiddleIconImage1;
    public Image slotMiddleIconImage2;
    public Image slotMiddleIconImage3;

    public Image slotMachineImage;
    public Image lockBigImage;
    public Image lockSmallImage;
    public UnityEngine.UI.Text lockLevel;
    double jackpotBonus = 0;

    public Image DownloadIcon;
    public GameObject DownloadingProgressGroup;
    public Image DownloadingProgressBar;
    public TMPro.TextMeshProUGUI DownloadProgressText;

    float nextActionTime = 0.0f;

    // Use this for initialization
    void Start()
    {
        CheckRemoteDownload();
    }

    /// <summary>
    /// Has three outcomes. A local or already downloaded resource hides both indicators. A remote
    /// resource with progress above zero shows the progress group. A remote resource with zero
    /// progress shows the download icon. Nothing happens while slotEconomy is null.
    /// </summary>
    public void CheckRemoteDownload()
    {
        if (slotEconomy != null)
        {
            if (SceneManager.Instance.IsRemoteResource(slotEconomy.clientResource))
            {
                if (SceneManager.Instance.IsDownloaded(slotEconomy.clientResource))
                {
                    if (DownloadIcon != null)
                        DownloadIcon.gameObject.SetActive(false);
                    if (DownloadingProgressGroup != null)
                        DownloadingProgressGroup.gameObject.SetActive(false);
                }
                else
                {
                    // The progress lookup uses the lowercased resource name, while the remote and
                    // downloaded checks above use it unchanged.
                    float progress = SceneManager.Instance.GetDownloadProgress(slotEconomy.clientResource.ToLower());
                    if (progress > 0)
                    {
                        DownloadIcon.gameObject.SetActive(false);
                        DownloadingProgressGroup.gameObject.SetActive(true);
                        if (DownloadProgressText != null)
                            DownloadProgressText.text = (progress * 100).ToString("F0") + "%";
                        if (DownloadingProgressBar != null)
                            DownloadingProgressBar.fillAmount = progress;
                    }
                    else
                    {
                        if (DownloadIcon != null)
                            DownloadIcon.gameObject.SetActive(true);
                        if (DownloadingProgressGroup != null)
                            DownloadingProgressGroup.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (DownloadIcon != null)
                    DownloadIcon.gameObject.SetActive(false);
                if (DownloadingProgressGroup != null)
                    DownloadingProgressGroup.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The argument must not be null, because clientResource is read from it immediately.
    /// </summary>
    public void SetSlotEco(SlotEconomy slotEco)
    {
        this.slotEconomy = slotEco;

        // gameName becomes the scene name passed to EnterSceneAsync when the tile is clicked.
        this.gameName = this.slotEconomy.clientResource;

        // Only turns the small lock on; an unlocked game leaves it in whatever state it already
        // had.
        if (IsLocked())
        {
            lockSmallImage.gameObject.SetActive(true);
        }

        if (jackpotDisplayer != null)
        {
            jackpotDisplayer.SetSlotEconomy(this.slotEconomy);
        }
    }

    public void UpdateProgressive(Dictionary<string, ProgressiveResult> progressiveMap)
    {
        if(jackpotDisplayer != null)
        {
            jackpotDisplayer.UpdateProgressive(progressiveMap);
        }
    }

    void GetProgressiveBonusFromServer()
    {
    }

    /// <summary>
    /// Either requirement alone locks the game. For example, level 10 against unlockLevel 15 is
    /// locked whatever the VIP id. Each call also writes a log line.
    /// </summary>
    bool IsLocked()
    {
        int level = UserController.Instance.User.player.level;
        int vipLevel = EconomyController.Instance.GetVip(UserController.Instance.User.player.vip).id;
        Debug.Log("User level:" + level + "; Vip Level:" + vipLevel);
        if (level < this.slotEconomy.unlockLevel || vipLevel < this.slotEconomy.unlockVip)
        {
            return true;
        }

        return false;
    }

    void SetSlotImage(string slotName)
    {
        // Sprites load from Resources paths "slots/slots-<name>-top" and "slots/slots-<name>-mid";
        // the mid sprite fills all three icon slots.
        Sprite topImage = Resources.Load<Sprite>("slots/slots-" + slotName + "-top");
        slotImage.sprite = topImage;

        Sprite middleImage = Resources.Load<Sprite>("slots/slots-" + slotName + "-mid");
        slotMiddleIconImage1.sprite = middleImage;
        slotMiddleIconImage2.sprite = middleImage;
        slotMiddleIconImage3.sprite = middleImage;
    }

    public void OnClickItem()
    {
        if (IsLocked())
        {
            lockBigImage.gameObject.SetActive(!lockBigImage.gameObject.activeSelf);
            lockLevel.gameObject.SetActive(!lockLevel.gameObject.activeSelf);
            lockLevel.text = this.slotEconomy.unlockLevel.ToString();
            // The small lock is set to the opposite of the big lock, so only one of the two shows
            // after each toggle.
            lockSmallImage.gameObject.SetActive(!lockBigImage.gameObject.activeSelf);
        }
        else
        {
            Debug.Log("Enter scene async");
            SceneManager.Instance.EnterSceneAsync(gameName);

            AnalyticsManager.LogSelectContent(gameName);
        }
    }
}

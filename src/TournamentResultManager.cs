/*
 * Shows the player's final rank as an ordinal and runs a 30-second countdown to the next
 * tournament, then calls StartNewTournament. For ranks of 3 or lower it also stops auto-spin and
 * opens the win panel.
 */
using System;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using UnityEngine;
using UnityEngine.UI;

public class TournamentResultManager : MonoBehaviour
{
    public Text NextInTimeText;
    public Text FinalRankText;
    

    private bool IsStart;

    private float mSecondsToStartTournament;

    private DateTime nextStartTime = DateTime.UtcNow;
    public Action StartNewTournament;
    public TournamentWinManager winManager;
    

    /// <summary>
    /// Picks the ordinal suffix from the last digits. 1, 21 and 101 take "st", while 11 and 111
    /// take "th" because the hundreds check excludes 11 to 13. Likewise 22 gives 22nd and 13 gives
    /// 13th.
    /// </summary>
    public void ShowResult(TournamentResult result, int rank, long award)
    {
        string rankString = "";
        if ((rank % 10) == 1 && (rank % 100) != 11)
        {
            rankString = rank + "st";
        }
        else if ((rank % 10) == 2 && (rank % 100) != 12)
        {
            rankString = rank + "nd";
        }
        else if ((rank % 10) == 3 && (rank % 100) != 13)
        {
            rankString = rank + "rd";
        }
        else
        {
            rankString = rank + "th";
        }

        FinalRankText.text = rankString;
        // Sets both the wall-clock target and the per-frame countdown, so a resume after a pause
        // can resync from nextStartTime.
        nextStartTime = DateTime.UtcNow.AddSeconds(30);
        mSecondsToStartTournament = 30;
        IsStart = true;
        if (rank <= 3)
        {
            SceneManager.Instance.StopAutoSpin();
            winManager.Show(result, rank, award);
        }
    }

    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
        UpdateNewTournamentCountDown();
    }

    /// <summary>
    /// On resume, recomputes the remaining seconds from nextStartTime, clamped at zero, because
    /// Update does not run while the application is paused.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused == false)
        {
            int seconds = (nextStartTime - DateTime.UtcNow).Seconds;
            mSecondsToStartTournament = seconds > 0 ? seconds : 0;
        }
    }

    /// <summary>
    /// When the count drops below zero, IsStart is cleared before the callback, so the callback
    /// fires once per shown result.
    /// </summary>
    void UpdateNewTournamentCountDown()
    {
        if (IsStart && mSecondsToStartTournament >= 0)
        {
            mSecondsToStartTournament -= Time.deltaTime;
            if (mSecondsToStartTournament < 0)
            {
                IsStart = false;
                StartNewTournament();
                return;
            }
            else
            {
                int minute = (int)(mSecondsToStartTournament / TimeUtility.SecondsToMinutes);
                int seconds = (int)(mSecondsToStartTournament % TimeUtility.SecondsToMinutes);
                NextInTimeText.text = minute.ToString("00") + ":" + seconds.ToString("00");
            }
        }
    }

}

/*
 * Drives the in-progress tournament panel for one slot. It picks or creates a Tournament for the
 * bet's group, then either asks the server to start it or fetches the current ranking. It draws
 * the prize pool, a countdown and a three-row ranking window around the player. Every server reply
 * passes through UpdateTournamentPanel, which refreshes the shared currentTournament and resets
 * the countdown from the reported time left. When time is up and the result is complete, that
 * method clears the cached tournaments and hands the result to PopupTournamentComplete. Update
 * ticks the countdown each frame, and a coroutine polls the ranking every 8 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;

public class TournamentInProgresManager : MonoBehaviour
{
    public enum RankChangeType
    {
        RCT_UP,
        RCT_DOWN
    }

    public Text BetRangeText;
    public Text PricePoolText;
    public Text TimeLeftText;
    public Text MessageText;
    public GameObject TournamentPanelObject;
    public GameObject TournamentMessageObject;
    public TournamentRankItem rank1;
    public TournamentRankItem rank2;
    public TournamentRankItem rank3;
    /// <summary>
    /// Indexed by RankChangeType, so element 0 is the rank-up effect and element 1 the rank-down
    /// effect.
    /// </summary>
    public ImageAnimator[] RankChangeEffectArray;
    private Tournament currentTournament;
    /// <summary>
    /// Tournaments cached by group id, so switching back to an earlier bet group reuses its state;
    /// the cache is cleared once a tournament completes.
    /// </summary>
    private Dictionary<int, Tournament> tournamentDict;
    public Action<TournamentResult, TournamentRank, int> PopupTournamentComplete;

    private string slotCodeName;

    /// <summary>
    /// Seconds remaining; set from each server result and reduced by frame time in Update.
    /// </summary>
    private float mSecondsToEndTournament = 0;

    private Coroutine inProgressCoroutine;

    void Awake()
    {
        currentTournament = new Tournament();
        tournamentDict = new Dictionary<int, Tournament>();
        DisplayMessage("CONNECTING...");
    }

    /// <summary>
    /// Shows the message view and hides the panel; DisplayPanel does the reverse, so only one of
    /// the two is visible at a time.
    /// </summary>
    void DisplayMessage(string message)
    {
        MessageText.text = message;
        TournamentMessageObject.SetActive(true);
        TournamentPanelObject.SetActive(false);
    }

    void DisplayPanel()
    {
        TournamentPanelObject.SetActive(true);
        TournamentMessageObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateTournamentTimeCountDown();
    }

    /// <summary>
    /// On resume, requests the ranking again so the panel and countdown reflect the time spent
    /// paused.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused == false)
        {
            CurrentRank(currentTournament.TournamentId);
        }
    }

    /// <summary>
    /// Counts only while the tournament has started and is not completed. Once the count drops
    /// below zero, the text keeps its last value until a server result arrives. Otherwise the
    /// remaining seconds are split using TimeUtility.SecondsToMinutes, each part padded to two
    /// digits.
    /// </summary>
    void UpdateTournamentTimeCountDown()
    {
        if (currentTournament != null && currentTournament.IsStart && !currentTournament.IsCompleted)
        {
            DateTime endTime = currentTournament.EndTime;
            mSecondsToEndTournament -= Time.deltaTime;
            if (mSecondsToEndTournament < 0)
            {
                //Wait server to return result.
                return;
            }
            else
            {
                int minute = (int)(mSecondsToEndTournament / TimeUtility.SecondsToMinutes);
                int seconds = (int)(mSecondsToEndTournament % TimeUtility.SecondsToMinutes);
                TimeLeftText.text = minute.ToString("00") + ":" + seconds.ToString("00");
            }
        }
    }

    /// <summary>
    /// Waits 8 seconds, then polls the current ranking every 8 seconds; StartTournament keeps at
    /// most one instance running through inProgressCoroutine.
    /// </summary>
    public IEnumerator TournamentInprogress()
    {
        yield return new WaitForSeconds(8f);
        while (mSecondsToEndTournament >= 0 || (!currentTournament.IsCompleted))
        {
            CurrentRank(currentTournament.TournamentId);
            yield return new WaitForSeconds(8f);
        }
    }

    public void InitTournament(string slotCodeName, long bet)
    {
        this.slotCodeName = slotCodeName;
        UpdateBet(bet);
    }

    /// <summary>
    /// The group comes from the economy configuration for this slot and bet. If that tournament has
    /// already started, only its ranking is refreshed; otherwise a start request is sent.
    /// </summary>
    public void UpdateBet(long bet)
    {
        // only when this dialog is active
        if (gameObject.activeSelf)
        {
            Debug.Log("Bet is updated");
            TournamentGroup tg = EconomyController.Instance.GetTournamentGroup(slotCodeName, bet);
            int groupId = tg.id;
            if (!tournamentDict.TryGetValue(groupId, out var value))
            {
                //Create new tournaments.
                tournamentDict[groupId] = new Tournament(slotCodeName, tg);
            }

            currentTournament = tournamentDict[groupId];
            // tournament is in-progress.
            if (currentTournament.IsStart)
            {
                CurrentRank(currentTournament.TournamentId);
            }
            else
            {
                StartCoroutine(StartTournament(bet));
            }
        }
    }

    /// <summary>
    /// Shows the connecting message and waits half a second. It checks again that the object is
    /// still active before sending the slot code and bet level to the start route.
    /// </summary>
    IEnumerator StartTournament(long bet)
    {
        DisplayMessage("CONNECTING...");
        yield return new WaitForSeconds(0.5f);
        Debug.Log("Starting tournament:" + bet);
        if (gameObject.activeSelf)
        {
            JsonObject obj = new JsonObject();
            obj["slotId"] = currentTournament.SlotCode;
            obj["betLevel"] = bet;
            PomeloConnector.Instance.Execute(AppClient.TournamentStartRoute, obj, data =>
            {
                DisplayPanel();
                Debug.Log("Tournament start:" + data);
                TournamentResult result = JsonHelper.DeserializeObject<TournamentResult>(data["result"]);
                UpdateTournamentPanel(result);
                // Stops any earlier poller, so repeated starts do not stack polling loops.
                if (inProgressCoroutine != null)
                {
                    StopCoroutine(inProgressCoroutine);
                }
                inProgressCoroutine = StartCoroutine(TournamentInprogress());
                return;
            });
        }
    }

    /// <summary>
    /// A time left of zero or less counts as ended. A complete result then triggers the award
    /// popup; an incomplete one shows a waiting message until a later poll returns the final
    /// result.
    /// </summary>
    void UpdateTournamentPanel(TournamentResult result)
    {
        currentTournament.UpdateFromTournamentResult(result);
        BetRangeText.text = currentTournament.TournamentGroup.description;
        PricePoolText.text = currentTournament.totalPrize.ToString("#,##0");
        mSecondsToEndTournament = currentTournament.tournamentLeftTime <= 0 ? 0 : currentTournament.tournamentLeftTime;
        Debug.Log("EndTime Utc:" + currentTournament.EndTime + "; Current Utc:" + DateTime.UtcNow);
        // update ranking.
        UpdateRankingPanel(result);
        if (mSecondsToEndTournament <= 0)
        {
            if (result.complete)
            {
                DisplayPanel();
                List<TournamentRank> ranks = result.ranks;
                //Pop up awardig pop
                int rank = ranks.Count;
                TournamentRank userInfo = null;
                // Finds the player's entry by user id; if no entry matches, rank stays equal to
                // ranks.Count.
                for (int i = 0; i < ranks.Count; i++)
                {
                    if (ranks[i].user_id == result.user_Id)
                    {
                        rank = ranks[i].rank;
                        userInfo = ranks[i];
                        break;
                    }
                }

                // Clearing the cache makes the next UpdateBet create a fresh Tournament for every
                // group.
                tournamentDict.Clear();
                Debug.Log("rank is:" + rank + "; award is:" + userInfo.award);
                PopupTournamentComplete(result, userInfo, rank);
            }
            else
            {
                DisplayMessage("CALCULATING RESULT...");
            }
        }
    }

    /// <summary>
    /// Returns early if the component has been destroyed or the panel is hidden. For the player's
    /// entry, it compares the new rank with the stored UserRank and plays the up or down effect,
    /// but not while the player has zero chips. It then stores the new rank.
    /// </summary>
    void UpdateRankingPanel(TournamentResult result)
    {
        if (this == null || !TournamentPanelObject.activeSelf)
        {
            return;
        }

        List<TournamentRank> ranks = result.ranks;
        for (int i = 0; i < ranks.Count; i++)
        {
            if (ranks[i].user_id == result.user_Id)
            {
                //Chect point
                if (ranks[i].chips != 0)
                {
                    // A larger rank number means a lower position, so this branch is a drop.
                    if (currentTournament.UserRank < ranks[i].rank)
                    {
                        Debug.Log("User rank is " + currentTournament.UserRank + "; new rank is:" + ranks[i].rank);
                        StartCoroutine(ShowRankChangeEffect(RankChangeType.RCT_DOWN));
                    }
                    else if (currentTournament.UserRank > ranks[i].rank)
                    {
                        Debug.Log("User rank is " + currentTournament.UserRank + "; new rank is:" + ranks[i].rank);
                        StartCoroutine(ShowRankChangeEffect(RankChangeType.RCT_UP));
                    }
                }

                currentTournament.UserRank = ranks[i].rank;

                // Shows three consecutive entries and marks the player. First place shows entries
                // 0 to 2 with the player on top; last place shows the final three with the player
                // at the bottom; otherwise the player is in the middle. Example: a player at index
                // 4 of 10 sees indexes 3, 4 and 5.
                if (i == 0)
                {
                    int index = i;
                    rank1.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId, true);
                    index++;
                    rank2.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId);
                    index++;
                    rank3.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId);
                }
                else if (i == ranks.Count - 1)
                {
                    int index = i - 2;
                    rank1.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId);
                    index++;
                    rank2.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId);
                    index++;
                    rank3.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId, true);
                }
                else
                {
                    int index = i - 1;
                    rank1.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId);
                    index++;
                    rank2.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId, true);
                    index++;
                    rank3.SetRank(ranks[index].rank, ranks[index].chips, ranks[index].user_id,
                        ranks[index].facebookId);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Sends no request while the tournament id is null or empty.
    /// </summary>
    public void CurrentRank(string tournamentId)
    {
        if (!string.IsNullOrEmpty(tournamentId))
        {
            JsonObject obj = new JsonObject();
            obj["tournamentId"] = tournamentId;
            PomeloConnector.Instance.Execute(AppClient.TournamentCurrentRankByIdRoute, obj, CurrentRankCallBack);
        }
    }

    /// <summary>
    /// A not-found code is logged and ignored; any other reply is parsed and applied the same way
    /// as a start reply.
    /// </summary>
    void CurrentRankCallBack(JsonObject data)
    {
        int code = Code.GetCode(data);
        if (code == (int)Code.LogicErrorCode.T_CURRENT_RANK_NOT_FOUND)
        {
            Debug.Log("This is an error when fetching current rank!");
            return;
        }

        TournamentResult result = JsonHelper.DeserializeObject<TournamentResult>(data["result"]);
        UpdateTournamentPanel(result);
    }

    /// <summary>
    /// Shows the chosen effect for one second, then hides it.
    /// </summary>
    public IEnumerator ShowRankChangeEffect(RankChangeType type)
    {
        this.RankChangeEffectArray[(int)type].gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        this.RankChangeEffectArray[(int)type].gameObject.SetActive(false);
    }
    
    private int retry = 3;
}

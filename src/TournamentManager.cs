/*
 * Coordinates the in-progress and result views. It stores the slot and bet, and shows only the
 * in-progress view when a tournament starts. In Start it wires the in-progress completion callback
 * and the result view's restart callback back to this class. Finishing a tournament therefore
 * swaps to the result view, and the result countdown swaps back.
 */
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;

public class TournamentManager : MonoBehaviour
{
    public TournamentInProgresManager InProgressManager;
    public TournamentResultManager ResultManager;
    public TournamentWinManager winManager;
    private string slotId;
    private long bet;
    
    public void InitTournament(string slotId, long bet)
    {
        this.slotId = slotId;
        this.bet = bet;
        InProgressManager.gameObject.SetActive(true);
        ResultManager.gameObject.SetActive(true);
        StartTournament();
    }

    public void StartTournament()
    {
        InProgressManager.gameObject.SetActive(true);
        ResultManager.gameObject.SetActive(false);
        InProgressManager.InitTournament(slotId, bet);
    }

    public void UpdateBet(long bet)
    {
        this.bet = bet;
        InProgressManager.UpdateBet(bet);
    }
    
    /// <summary>
    /// rank is the player's entry and supplies the award; index is the final position passed on for
    /// display.
    /// </summary>
    public void PopupTournamentComplete(TournamentResult result, TournamentRank rank, int index)
    {
        InProgressManager.gameObject.SetActive(false);
        ResultManager.gameObject.SetActive(true);
        ResultManager.ShowResult(result, index, rank.award);
    }

    public void SetTournamentBet(long bet)
    {
        
    }

    void Start()
    {
        InProgressManager.PopupTournamentComplete = PopupTournamentComplete;
        ResultManager.StartNewTournament = StartTournament;
    }
    // Update is called once per frame
    void Update()
    {
    }
}

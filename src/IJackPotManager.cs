using Assets.Casino.Scripts.Model;

/// <summary>
/// The jackpot display of a slot machine, a component on Canvas/JackPotPanel.
/// </summary>
public interface IJackPotManager
{
    void SetEconomy(SlotEconomy slotEconomy);

    void UpdateBet(long totalBet);

    void ShowJackPotWin(long chips, float seconds);

    void CancelJackPotWinEffect();
}

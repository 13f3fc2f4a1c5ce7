using System.Collections.Generic;
using Assets.Casino.Scripts.Model;

/// <summary>
/// The jackpot shown on a lobby tile, on its child "JackPotDisplayer".
/// </summary>
public interface IGameTypeJackPot
{
    void SetSlotEconomy(SlotEconomy slotEconomy);

    void UpdateProgressive(Dictionary<string, ProgressiveResult> progressiveMap);
}

using System.Collections.Generic;
using Assets.Casino.Scripts.Model;
using TMPro;
using UnityEngine;

/// <summary>
/// A lobby tile's jackpot meter: set from the server's progressive bonus for the tile's slot and
/// grown by the slot's rate per second in between.
/// </summary>
public class GameTypeJackPotDisplayer : MonoBehaviour, IGameTypeJackPot
{
    public TextMeshProUGUI JackPotText;

    private JackpotItem jackpotItem;

    public void SetSlotEconomy(SlotEconomy slotEconomy)
    {
        jackpotItem = new JackpotItem(slotEconomy.slotCode, JackPotText);
        if (slotEconomy.progressive != null)
        {
            jackpotItem.ProgressiveRatePerSecond = slotEconomy.progressive.progressiveRatePerSecond;
        }
    }

    public void UpdateProgressive(Dictionary<string, ProgressiveResult> progressiveMap)
    {
        ProgressiveResult progressive;
        if (jackpotItem != null && progressiveMap.TryGetValue(jackpotItem.SlotCode, out progressive))
        {
            jackpotItem.SetData(progressive.bonus);
            jackpotItem.Active = true;
        }
    }

    void Update()
    {
        if (jackpotItem != null)
        {
            jackpotItem.Update(Time.deltaTime);
        }
    }
}

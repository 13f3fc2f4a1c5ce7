using Assets.Casino.Scripts.Model;
using TMPro;
using UnityEngine;

/// <summary>
/// The jackpot panel of a slot machine (Canvas/JackPotPanel). Its meter shows the slot's jackpot,
/// growing at its progressive rate and scaled by the bet; a jackpot win shows for the seconds the
/// machine gives, or until the machine cancels it. A slot without an enabled jackpot hides the panel.
/// </summary>
public class JackPotManager : MonoBehaviour, IJackPotManager
{
    public TextMeshProUGUI JackPotLabel;
    public GameObject WinEffect;
    public TextMeshProUGUI WinLabel;

    private JackPot _jackPot;
    private JackpotItem _meter;

    public void SetEconomy(SlotEconomy slotEconomy)
    {
        gameObject.SetActive(slotEconomy.EnableJackpot());
        if (!slotEconomy.EnableJackpot())
        {
            return;
        }
        _jackPot = slotEconomy.jackpot;
        _meter = new JackpotItem(slotEconomy.slotCode, JackPotLabel);
        _meter.ProgressiveRatePerSecond = _jackPot.progressiveRatePerSecond;
        _meter.SetData((long)_jackPot.currentBonus);
        _meter.Active = true;
    }

    /// <summary>
    /// The same rule as JackpotItemManager.UpdateBet: whole multiples of the qualifying bet, from 2 up.
    /// </summary>
    public void UpdateBet(long totalBet)
    {
        if (_meter == null)
        {
            return;
        }
        float factor = totalBet / _jackPot.qualifyBet;
        _meter.MultiFactor = factor < 2 ? 1 : factor;
    }

    public void ShowJackPotWin(long chips, float seconds)
    {
        StopAllCoroutines();
        WinLabel.text = chips.ToString("#,##0");
        WinEffect.SetActive(true);
        StartCoroutine(HideWinAfter(seconds));
    }

    System.Collections.IEnumerator HideWinAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        WinEffect.SetActive(false);
    }

    public void CancelJackPotWinEffect()
    {
        StopAllCoroutines();
        WinEffect.SetActive(false);
    }

    void Update()
    {
        if (_meter != null)
        {
            _meter.Update(Time.deltaTime);
        }
    }
}

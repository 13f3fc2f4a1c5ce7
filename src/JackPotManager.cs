using Assets.Casino.Scripts.Model;
using TMPro;
using UnityEngine;

/// <summary>
/// The jackpot panel of a slot machine (Canvas/JackPotPanel). Its meter shows the slot's jackpot
/// as the server gives it (JackpotItemManager: at start, every 20 s and after a jackpot win, which
/// restarts it), growing at its progressive rate in between and scaled by the bet; a jackpot win
/// shows for the seconds the machine gives, or until the machine cancels it. A slot without an
/// enabled jackpot hides the panel.
/// </summary>
public class JackPotManager : MonoBehaviour, IJackPotManager
{
    public TextMeshProUGUI JackPotLabel;
    public GameObject WinEffect;
    public TextMeshProUGUI WinLabel;

    private JackpotItemManager _meter;

    public void SetEconomy(SlotEconomy slotEconomy)
    {
        gameObject.SetActive(slotEconomy.EnableJackpot());
        if (!slotEconomy.EnableJackpot())
        {
            return;
        }
        _meter = new JackpotItemManager(slotEconomy.slotCode);
        _meter.AddItem(slotEconomy.slotCode, JackPotLabel);
        _meter.Start();
    }

    public void UpdateBet(long totalBet)
    {
        if (_meter == null)
        {
            return;
        }
        _meter.UpdateBet(totalBet);
    }

    public void ShowJackPotWin(long chips, float seconds)
    {
        StopAllCoroutines();
        WinLabel.text = chips.ToString("#,##0");
        WinEffect.SetActive(true);
        StartCoroutine(HideWinAfter(seconds));
        _meter?.ResetDataFromServer();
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

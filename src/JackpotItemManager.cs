/*
 * Shows progressive jackpot amounts that count up locally between server refreshes. The manager
 * owns one JackpotItem per registered label. Start loads growth rates and fetches current amounts.
 * After that, each Update grows every meter, and every 20 time units it fetches again, overwriting
 * the local values. The bet multiplier only scales what is shown.
 */
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using TMPro;
using UnityEngine;

public class JackpotItem
{
	private string _slotCode;

	TextMeshProUGUI _label;

	public bool Active { get => _active; set => _active = value; }
    public string SlotCode { get => _slotCode; set => _slotCode = value; }
    public float ProgressiveRatePerSecond { get => _progressiveRatePerSecond; set => _progressiveRatePerSecond = value; }
    public float MultiFactor { get => _multiFactor; set => _multiFactor = value; }

    /// <summary>
    /// Unscaled jackpot amount; MultiFactor is applied only when the label is written.
    /// </summary>
    private double _curGrowMeter;

	private float _progressiveRatePerSecond;

	private float _multiFactor = 1f;

	private bool _active = false;

	public JackpotItem(string slotCode, TextMeshProUGUI label)
	{
		this._slotCode = slotCode;
		this._label = label;
	}

    public void SetData(long jackpotNum)
    {
        _curGrowMeter = jackpotNum;
        // The meter is truncated to a whole number before scaling, so 1234.7 with factor 1 shows
        // as "1,234".
        _label.text = ((long)_curGrowMeter * _multiFactor).ToString("#,##0");
    }
	
	

	public void Update(float delta)
	{
		// Inactive items keep their last value; growth is rate times elapsed time, so 0.5 at 10
		// per second adds 5.
		if (_active)
		{
			_curGrowMeter += (delta * _progressiveRatePerSecond);
			_label.text = ((long)_curGrowMeter * _multiFactor).ToString("#,##0");
		}
	}
}

public class JackpotItemManager
{
    private string _slotID;
    private List<JackpotItem> _jackpotItemList = new List<JackpotItem>();
    private SlotEconomy _slotEconomy;
    private bool _isActive = true;
    /// <summary>
    /// False while a server request is pending, which pauses both local growth and the refresh
    /// timer.
    /// </summary>
    private bool _canUpdate = false;
    private float _curPassedTime = 0;
    private float _updateInterval = 20;

    public JackpotItemManager(string slotID)
    {
        _slotID = slotID;
    }

    public void AddItem(string slotCode, TextMeshProUGUI label)
    {
        _jackpotItemList.Add(new JackpotItem(slotCode, label));
    }

    public void Start()
    {
        _curPassedTime = 0;
        // _slotEconomy is assigned only here, so UpdateBet relies on Start having run.
        _slotEconomy = EconomyController.Instance.GetSlotEconomy(_slotID);
        for (int i = 0; i < _jackpotItemList.Count; i++)
        {
            // Rates are taken by position, so items must be added in the same order as the
            // economy's jackpot list.
            _jackpotItemList[i].ProgressiveRatePerSecond = _slotEconomy.jackpots[i].progressiveRatePerSecond;
            _jackpotItemList[i].Active = true;
        }
        ResetDataFromServer();

    }

    /// <summary>
    /// Every item whose code matches gets the value; codes with no item are ignored.
    /// </summary>
    private void SetJackpotItemData(string slotCode, long jackpotNum)
    {
        for (int i = 0; i < _jackpotItemList.Count; i++)
        {
            if (_jackpotItemList[i].SlotCode.Equals(slotCode))
            {
                _jackpotItemList[i].SetData(jackpotNum);
            }
        }

    }

    public void UpdateBet(long bet) {
        for (int i = 0; i < _jackpotItemList.Count; i++)
        {
            // With qualifyBet 100, a bet of 500 gives factor 5, while a bet of 150 falls under 2
            // and sets the factor to 1.
            float factor = bet / _slotEconomy.jackpots[i].qualifyBet;
            if (factor < 2) {
                _jackpotItemList[i].MultiFactor = 1;
            }
            else {
                _jackpotItemList[i].MultiFactor = factor;
            }
        }
    }

    public void SetItemActive(int index, bool active) {
        _jackpotItemList[index].Active = active;
    }

    public void SetItemData(int index, long jackpotNum) {
        _jackpotItemList[index].SetData(jackpotNum);
    }

    public void ResetDataFromServer()
    {
        _canUpdate = false;
        JsonObject param = new JsonObject();
        param["slotId"] = _slotID;
        PomeloConnector.Instance.Execute(AppClient.SlotGetJackpotBonus, param, (data) =>
        {
            JackpotResult jr = JsonHelper.DeserializeObject<JackpotResult>(data);
            foreach (var pr in jr.result)
            {
                SetJackpotItemData(pr.slotCode, pr.bonus);
            }

            _canUpdate = true;
        }
        );
    }

    public void Update(float delta)
    {
        if (_isActive && _canUpdate)
        {
            for (int i = 0; i < _jackpotItemList.Count; i++)
            {
                _jackpotItemList[i].Update(delta);
            }

            _curPassedTime += delta;
            // The refetch clears _canUpdate, so the timer stays at zero until the reply arrives.
            if (_curPassedTime > _updateInterval)
            {
                ResetDataFromServer();
                _curPassedTime = 0;
            }
        }
    }


}

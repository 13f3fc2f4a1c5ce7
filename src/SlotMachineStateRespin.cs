/*
 * Repeats respins: Init calls DoRespin, and each OnSpinEnd asks for Respin again while bNeedRespin
 * is set, otherwise returning to Idle. A press then release calls DoSpin directly, and
 * StopAutoSpin only logs.
 */
using UnityEngine;

public class SlotMachineStateRespin<T> : SlotMachineStateBase<T>
	where T : SlotMachine
{
	public SlotMachineStateRespin(T inDDSM, string name)
		: base(name)
	{
		CurSlotMachine = inDDSM;
	}

	public override void Init()
	{
		Debug.Log("FXSRespin Init");
		CurSlotMachine.DoRespin();
	}

	public override void Update(float deltaTime)
	{
	}

	public override void Exit()
	{
	}

	public override void OnSpinEnd()
	{
		if (CurSlotMachine.bNeedRespin)
		{
			CurSlotMachine.GoToState("Respin");
		}
		else
		{
			CurSlotMachine.GoToState("Idle");
		}
	}

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin (SpinOnce)");
    }


    public override void OnSpinButtonPressed()
	{
		Debug.Log("DDSpinOnce SpinButtonPressed");
		IsSpinButtonPressed = true;
	}

	public override void OnSpinButtonReleased()
	{
		if (IsSpinButtonPressed)
		{
			CurSlotMachine.DoSpin();
			IsSpinButtonPressed = false;
		}
	}
}

using UnityEngine;

public class SlotMachineStateAutoRespin<T> : SlotMachineStateBase<T>
		where T : SlotMachine
{
    /// <summary>
    /// Static, so the stop request is shared by every instance. It is cleared when the stop is
    /// carried out, so later auto respins go back to auto spin again.
    /// </summary>
    public static bool bStopAutoSpin = false;

	public SlotMachineStateAutoRespin(T inSM, string name)
		: base(name)
	{
		CurSlotMachine = inSM;
	}

	public override void Init()
	{
		Debug.Log("RHRAutoRespin Init");
		CurSlotMachine.DoRespin();
	}

	public override void Update(float deltaTime)
	{
	}

	public override void Exit()
	{
	}

	public override void OnSpinButtonPressed()
	{
		Debug.Log("RHRAutoRespin SpinButtonPressed");
		IsSpinButtonPressed = true;
	}

	public override void OnSpinButtonReleased()
	{
        if (IsSpinButtonPressed)
        {
            StopAutoSpin();
        }
	}

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Respin");
        bStopAutoSpin = true;
    }

    public override void OnSpinEnd()
	{
		Debug.Log("Auto Respin End");
		// A pending respin comes first, even over a stop request.
		if (CurSlotMachine.bNeedRespin)
		{
			CurSlotMachine.GoToState("AutoRespin");
		}
        
		else if(bStopAutoSpin)
        {
            bStopAutoSpin = false;
            CurSlotMachine.GoToState("Idle");
        }
        else
		{
			CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
			CurSlotMachine.InitIdle();
			CurSlotMachine.GoToState("AutoSpin");
		}
	}
}

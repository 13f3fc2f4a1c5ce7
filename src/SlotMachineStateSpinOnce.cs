/*
 * Runs one spin: Init calls DoSpin, and the end of the spin returns to Idle. A press then release
 * during the spin calls DoSpin again, and StopAutoSpin only logs.
 */
using UnityEngine;

public class SlotMachineStateSpinOnce<T> : SlotMachineStateBase<T>
		where T : SlotMachine
{
	public SlotMachineStateSpinOnce(T inSM, string name)
		: base(name)
	{
		CurSlotMachine = inSM;
	}

	public override void Init()
	{
		CurSlotMachine.DoSpin();
	}

	public override void Update(float deltaTime)
	{
	}

	public override void Exit()
	{
	}

	public override void OnSpinButtonPressed()
	{
		Debug.Log("SlotMachineStateSpinOnce SpinButtonPressed");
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

	public override void OnSpinEnd()
	{
		CurSlotMachine.GoToState("Idle");
	}

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin (SpinOnce)");
    }
}

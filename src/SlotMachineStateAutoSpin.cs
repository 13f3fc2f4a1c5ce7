/*
 * Keeps spinning without input. Init switches the button to auto spin, clears the stop request and
 * the press flag, then spins. Each OnSpinEnd spins again unless a stop was requested, and in that
 * case returns to Idle. A stop comes from StopAutoSpin or from a press then release in this state,
 * and it only takes effect when the current spin ends.
 */
using UnityEngine;

public class SlotMachineStateAutoSpin<T> : SlotMachineStateBase<T>
		where T : SlotMachine
{
	/// <summary>
	/// Held per instance and reset in Init, so a stop request never carries into a later auto spin
	/// run.
	/// </summary>
	private bool bStopAutoSpin = false;

	public SlotMachineStateAutoSpin(T inDDSM, string name)
		: base(name)
	{
		CurSlotMachine = inDDSM;
	}

	public override void Init()
	{
		Debug.Log("DDAutoSpin Init");
		CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
		bStopAutoSpin = false;
		IsSpinButtonPressed = false;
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
		Debug.Log("DDAutoSpin SpinButtonPressed");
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
		Debug.Log("Stop Auto Spin");
		bStopAutoSpin = true;
	}

	public override void OnSpinEnd()
	{
		Debug.Log("Auto Spin End");

		if (bStopAutoSpin)
		{
			Debug.Log("go to idle");
			CurSlotMachine.GoToState("Idle");
		}
		else
		{
			Debug.Log("go to SBST_AUTOSPIN");
			CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
			CurSlotMachine.InitIdle();
			CurSlotMachine.DoSpin();
		}
	}
}

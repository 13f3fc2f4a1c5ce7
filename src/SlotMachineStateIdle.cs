/*
 * Waits for the player. Init resets the hold timer and press flag, shows the normal spin button
 * and calls InitIdle. A press then release starts SpinOnce, while keeping bSpinButtonPressed set
 * longer than HoldToAutoSpinTime switches to AutoSpin.
 */
using UnityEngine;

public class SlotMachineStateIdle<T> : SlotMachineStateBase<T>
		where T : SlotMachine
{
	private float fCurHoldSpinButtonTime = 0.0f;
	private float fHoldToAutoSpinTime;

	public SlotMachineStateIdle(T inSM, string name)
		: base(name)
	{
		CurSlotMachine = inSM;
		fHoldToAutoSpinTime = CurSlotMachine.HoldToAutoSpinTime;
	}

	public override void Init()
	{
		Debug.Log("SlotMachineIdle Init");
		fCurHoldSpinButtonTime = 0.0f;
		IsSpinButtonPressed = false;

		CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_NORMAL);
		CurSlotMachine.InitIdle();
	}

	public override void Update(float deltaTime)
	{
		if (CurSlotMachine.bSpinButtonPressed)
		{
			// Adds frame time while the button is held: with HoldToAutoSpinTime 0.5 at 60 frames
			// per second, the switch comes after about 31 frames.
			fCurHoldSpinButtonTime += Time.deltaTime;

			if (fCurHoldSpinButtonTime > fHoldToAutoSpinTime)
			{
				fCurHoldSpinButtonTime = 0.0f;
				CurSlotMachine.GoToState("AutoSpin");
			}
		}
	}

	public override void Exit()
	{
	}

	public override void OnSpinButtonPressed()
	{
		Debug.Log("SlotMachineIdle SpinButtonPressed");
		IsSpinButtonPressed = true;
	}

	public override void OnSpinButtonReleased()
	{
		if (IsSpinButtonPressed)
		{
			CurSlotMachine.GoToState("SpinOnce");
			IsSpinButtonPressed = false;
		}
	}

	public override void OnSpinEnd()
	{
	}

	public override void StopAutoSpin()
	{
        Debug.Log("Stop Auto Spin (Idle)");
	}
}

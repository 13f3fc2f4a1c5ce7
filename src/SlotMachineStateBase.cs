/*
 * Common base for the slot states, holding the machine each state drives and its own press flag.
 */
using UnityEngine;

public abstract class SlotMachineStateBase<T> : SlotMachineState, ISlotMachineUI
{
	protected T CurSlotMachine;

	protected bool IsSpinButtonPressed;
    

	public SlotMachineStateBase(string name)
		: base(name)
	{
	}

	public abstract override void OnSpinButtonPressed();

	public abstract override void OnSpinButtonReleased();
}

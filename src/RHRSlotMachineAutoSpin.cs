/*
 * Keeps spinning automatically: entering the state starts a spin, and each spin end does one of
 * three things. It starts another spin in place, hands over to AutoRespin when the machine needs a
 * respin, or returns to Idle after a stop request. The stop flag here belongs to the instance and
 * is reset on each entry. A press followed by a release of the spin button sets it.
 */
using UnityEngine;

public class RHRSlotMachineAutoSpin : SlotMachineStateBase<RedHotRespin>
{
    private bool bStopAutoSpin;

    public RHRSlotMachineAutoSpin(RedHotRespin inRHR, string name) : base(name)
    {
        this.CurSlotMachine = inRHR;
    }

    public override void Init()
    {
        Debug.Log("RHRAutoSpin Init");

        CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);

        // Both are reset on every entry so that a stop request or press left from an earlier auto
        // session cannot end this one at once.
        bStopAutoSpin = false;
        IsSpinButtonPressed = false;

        this.CurSlotMachine.DoSpin();
    }

    public override void Update(float deltaTime)
    {
    }

    public override void Exit()
    {
    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("RHRAutoSpin SpinButtonPressed");

        IsSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        if (IsSpinButtonPressed == true)
        {
            this.StopAutoSpin();
        }
    }

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin");
        this.bStopAutoSpin = true;
    }

    /// <summary>
    /// Checks respin first; a stop request made during a spin that triggers a respin goes with it
    /// to AutoRespin, which carries it out when the respins finish.
    /// </summary>
    public override void OnSpinEnd()
    {
        Debug.Log("Auto Spin End -> move to AutoRespin");

        if (this.CurSlotMachine.bNeedRespin == true)
        {
            // The copy also clears a stale static flag when no stop was requested here.
            RHRSlotMachineAutoRespin.bStopAutoSpin = bStopAutoSpin;
            this.CurSlotMachine.GoToState("AutoRespin");
        }
        else if (bStopAutoSpin == true)
        {
            // No flag needs clearing here, because Init resets it the next time this state is
            // entered.
            this.CurSlotMachine.GoToState("Idle");
        }
        else
        {
            // Loops inside this state by calling DoSpin directly rather than re-entering, so Init
            // and its resets do not run between spins.
            this.CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
            this.CurSlotMachine.InitIdle();
            this.CurSlotMachine.DoSpin();
        }
    }
}

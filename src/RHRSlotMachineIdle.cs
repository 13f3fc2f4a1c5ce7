/*
 * Waits for the player. A press and release of the spin button goes to SpinOnce, while holding it
 * longer than the machine's HoldToAutoSpinTime switches to AutoSpin. Update measures the hold from
 * the machine's own bSpinButtonPressed flag, which is separate from the IsSpinButtonPressed flag
 * that the press and release callbacks use.
 */
using UnityEngine;

public class RHRSlotMachineIdle : SlotMachineStateBase<RedHotRespin>
{
    float fCurHoldSpinButtonTime;
    float fHoldToAutoSpinTime;

    public RHRSlotMachineIdle(RedHotRespin inRHR, string name) : base(name)
    {
        this.CurSlotMachine = inRHR;
        // Read once at construction, so a later change to the machine's HoldToAutoSpinTime does
        // not reach this state.
        fHoldToAutoSpinTime = CurSlotMachine.HoldToAutoSpinTime;
    }

    public override void Init()
    {
        Debug.Log("RHRIdle Init");

        // Restarts the hold timer and forgets any press seen before this entry.
        fCurHoldSpinButtonTime = 0.0f;
        IsSpinButtonPressed = false;

        CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_NORMAL);

        CurSlotMachine.InitIdle();
    }

    public override void Update(float deltaTime)
    {
        if (this.CurSlotMachine.bSpinButtonPressed == true)
        {
            // Accumulates Time.deltaTime rather than the deltaTime parameter. The test is strictly
            // greater, so with a hold time of 1.0 a hold of exactly 1.0 is not yet enough.
            fCurHoldSpinButtonTime += Time.deltaTime;
            if (fCurHoldSpinButtonTime > fHoldToAutoSpinTime)
            {
                fCurHoldSpinButtonTime = 0.0f;
                this.CurSlotMachine.GoToState("AutoSpin");
            }
        }
    }

    public override void Exit()
    {

    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("DDIdle SpinButtonPressed");
        IsSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        // Only a release that follows a press recorded by this state starts a single spin.
        if (IsSpinButtonPressed == true)
        {
            this.CurSlotMachine.GoToState("SpinOnce");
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

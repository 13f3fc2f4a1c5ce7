/*
 * Performs one player-started spin. Entering the state starts the spin, and the spin's end always
 * passes control to Respin, which chooses between more respin rolls and Idle.
 */
using UnityEngine;

public class RHRSlotMachineSpinOnce : SlotMachineStateBase<RedHotRespin>
{
    public RHRSlotMachineSpinOnce(RedHotRespin inRHR, string name) : base(name)
    {
        this.CurSlotMachine = inRHR;
    }

    public override void Init()
    {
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
        Debug.Log("DDSpinOnce SpinButtonPressed");
        IsSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        // A press and release while in this state starts another DoSpin call without a state
        // change.
        if (IsSpinButtonPressed == true)
        {
            this.CurSlotMachine.DoSpin();
            IsSpinButtonPressed = false;
        }
    }

    public override void OnSpinEnd()
    {
        // Always goes to Respin. When no respin is needed, its Init hands straight on to
        // OnSpinEnd, which goes idle.
        this.CurSlotMachine.GoToState("Respin");

    }

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin (SpinOnce)");
    }
}

/*
 * Plays respin rolls after a single player spin. Each entry starts one respin roll. At the roll's
 * end the state re-enters itself while a respin is still needed and otherwise goes back to Idle. A
 * press and release during this state calls DoSpin without leaving it.
 */
using UnityEngine;

public class RHRSlotMachineRespin : SlotMachineStateBase<RedHotRespin>
{
    public RHRSlotMachineRespin(RedHotRespin inRHR, string name) : base(name)
    {
        this.CurSlotMachine = inRHR;
    }

    public override void Init()
    {
        Debug.Log("RHRRespin Init");

        this.CurSlotMachine.DoRespinRoll();
    }

    public override void Update(float deltaTime)
    {
    }

    public override void Exit()
    {
    }

    public override void OnSpinEnd()
    {
        if (this.CurSlotMachine.bNeedRespin == true)
        {
            // Re-entering runs Init again, which starts the next respin roll.
            this.CurSlotMachine.GoToState("Respin");
        }
        else
        {
            this.CurSlotMachine.GoToState("Idle");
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
        if (IsSpinButtonPressed == true)
        {
            this.CurSlotMachine.DoSpin();
            IsSpinButtonPressed = false;
        }
    }
}

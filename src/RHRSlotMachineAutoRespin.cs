/*
 * Runs one respin roll on each entry and, when the roll ends, picks the next state. It re-enters
 * itself while the machine still needs a respin, returns to Idle once a stop was requested, and
 * otherwise resumes normal auto spinning. A press followed by a release of the spin button
 * requests the stop through the shared static flag, which AutoSpin may also set before handing
 * over.
 */
using UnityEngine;

public class RHRSlotMachineAutoRespin : SlotMachineStateBase<RedHotRespin>
{
    /// <summary>
    /// Static, so a stop request survives the repeated re-entry into this state and is shared by
    /// every instance. It is cleared when the stop is carried out.
    /// </summary>
    public static bool bStopAutoSpin;

    public RHRSlotMachineAutoRespin(RedHotRespin inRHR, string name) : base(name)
    {
        this.CurSlotMachine = inRHR;
    }

    public override void Init()
    {
        Debug.Log("RHRAutoRespin Init");

        // Each entry, including the re-entry chosen in OnSpinEnd, starts exactly one respin roll.
        this.CurSlotMachine.DoRespinRoll();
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
        if (IsSpinButtonPressed == true)
        {
            this.StopAutoSpin();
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
        // Respin wins over a stop request, so the flag stays set across the re-entries and is
        // acted on only once no respin remains.
        if (this.CurSlotMachine.bNeedRespin == true)
        { 
            this.CurSlotMachine.GoToState("AutoRespin");
        }   
        else if (bStopAutoSpin == true)
        {
            // Cleared before leaving so that the next auto session does not stop after its first
            // respin round.
            bStopAutoSpin = false;
            this.CurSlotMachine.GoToState("Idle");
        }      
        else
        {
            // With no stop and no respin, AutoSpin takes over, and its Init starts the next normal
            // spin.
            this.CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
            this.CurSlotMachine.InitIdle();
            this.CurSlotMachine.GoToState("AutoSpin");
        }
    }
}

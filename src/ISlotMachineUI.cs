/// <summary>
/// What a slot machine state does with the spin button: a press, then a release, which the
/// states tell apart from a hold.
/// </summary>
public interface ISlotMachineUI
{
	void OnSpinButtonPressed();

	void OnSpinButtonReleased();
}

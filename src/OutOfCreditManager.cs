using UnityEngine;

/// <summary>
/// Tells the player the bet is more than their chips.
/// </summary>
public class OutOfCreditManager : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }
}

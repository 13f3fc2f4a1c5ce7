using UnityEngine;

/// <summary>
/// Holds a prefab reference set in the editor; it has no behaviour yet.
/// </summary>
public class Odometer : MonoBehaviour
{
  public GameObject NumberPrfb;
  // Start is called before the first frame update
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {

  }
}

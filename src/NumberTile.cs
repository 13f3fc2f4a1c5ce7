using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component with no behaviour yet; it carries no state.
/// </summary>
public class NumberTile : MonoBehaviour
{
  // Start is called before the first frame update
  void Start()
  {

  }

  // Update is called once per frame
  void Update()
  {

  }
}

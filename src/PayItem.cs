/*
 * Holds inspector references to several UI text labels and one image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayItem : MonoBehaviour {
    public Text[] labels;
    public Image sprite;
}

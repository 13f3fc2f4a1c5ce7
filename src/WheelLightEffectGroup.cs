using UnityEngine;

/// <summary>
/// Holds settings for a ring of lights and has no behaviour of its own.
/// </summary>
public class WheelLightEffectGroup : MonoBehaviour {
    public GameObject LightPrfb;
    public Transform LightParent;

    public int LightNum = 10;

    public float OffsetAngle = 18;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

using UnityEngine;

public class DelayDestroy : MonoBehaviour {

	public float delayTime = 2;

	// Use this for initialization
	void Start () {
		// The whole GameObject is destroyed delayTime seconds after Start, not after creation.
		Destroy (gameObject, delayTime);
	}
}

/*
 * Component that destroys itself in Start; the width and height fields keep their inspector
 * values.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour {

    public int width = 480;
    public int height = 800;

    void Start()
    {
        Destroy(this);
    }
}

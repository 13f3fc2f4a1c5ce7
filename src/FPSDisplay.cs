/*
 * Unity component that caps the frame rate at 60 on Awake and keeps a smoothed frame time. It
 * draws that time in the top-left corner as milliseconds and frames per second.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {   
    float deltaTime = 0.0f;
    void Awake()
    {
        Application.targetFrameRate = 60;
    }
    // Update is called once per frame
    void Update()
    {
        // Moves the average 10% toward each new frame time, so a sudden change shows fully only
        // over many frames.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        // Font size is 4% of the screen height and the label rect is 2%. On a 1080-pixel screen
        // these are 43 and 21.
        style.fontSize = h * 2 / 50;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }

}

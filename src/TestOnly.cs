/*
 * Manual test harness: releasing R cuts short tracked delayed sounds for the test clip, and a
 * button launches a burst image effect from StartRT toward TargetRT. A delayed sound ends the same
 * way whether its wait runs out or it is stopped early: the playing clip stops and the end clip
 * plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestOnly : MonoBehaviour
{
    /// <summary>
    /// Pairs a delay coroutine with the clip it will cut short and the clip played after it.
    /// </summary>
    public struct DelaySoundData
    {
        public IEnumerator CoroutineHandler;
        public AudioClip PlayingSound;
        public AudioClip EndSound;
        
    }
    
    public Text testText;

    private int i = 0;
    
    private Coroutine couHandler;

    public List<DelaySoundData> delayDatas = new List<DelaySoundData>();

    public Image TestImage;

    public RectTransform StartRT;
    public RectTransform TargetRT;
    public FlyImageEffect FIEffect;
    
    public AudioClip testSoundClip;
    public AudioClip testEndClip;
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Init:" + TargetRT.position);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.R))
        {
            Debug.Log("Stop Coroutine");
            StopDelaySound(testSoundClip);
        }
    }

    IEnumerator Count()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            Debug.Log(i++);
        }
    }

    public void OnClickButton()
    {
        Debug.Log(FIEffect.GenerateBurstImage(StartRT.position, 250, 100, TargetRT.position, 10));
        
        Debug.Log("Click Button");
    }

    IEnumerator DelayPlaySound(float time, DelaySoundData data)
    {
        // When the wait ends, the playing clip is stopped before its end clip starts.
        yield return new WaitForSeconds(time);
        Debug.LogError("Stop Sound for a while:" + data.PlayingSound.name);
        AudioManager.Instance.StopSoundEffect(data.PlayingSound);
        AudioManager.Instance.PlaySoundEffect(data.EndSound, false);
    }

    void StopDelaySound(AudioClip soundClip)
    {
        foreach (var item in delayDatas)
        {
            // Matching is by clip name, so every entry whose playing clip shares that name is
            // stopped, and the entries stay in the list afterwards.
            if (item.PlayingSound.name == soundClip.name)
            {
                Debug.LogError("Stop Sound");
                StopCoroutine(item.CoroutineHandler);
                AudioManager.Instance.StopSoundEffect(item.PlayingSound);
                AudioManager.Instance.PlaySoundEffect(item.EndSound, false);
            }
        }
    }
}

/*
 * Animates a UI Text from the number it currently shows to a target over a set time, one running
 * count per Text. SetTextCountTo first stops any count already on that Text, parses the shown text
 * as the start, stores an entry in NumUpdateMap and runs the CountTo coroutine on the shared
 * Instance. Each count ends in SetNumUpdateToEnd, which writes the exact target, calls the
 * optional callback and drops the entry; Stop reaches the same end early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NumberCounter : MonoBehaviour
{
  /// <summary>
  /// A struct, so every value read from NumUpdateMap is a separate copy; changes reach the map only
  /// when written back.
  /// </summary>
  private struct NumUpdateData
  {
    public Text CurNumText;
    public float Duration;
    public long StartNum;
    public long TargetNum;
    public bool Stop;
    public string TextFormat;
    public Coroutine CoroutineHandler;
    public System.Action OnUpdateEnd;
  }

  private static NumberCounter _instance;

  public static NumberCounter Instance
  {
    get
    {
      // Made on first use as a new GameObject with this component; Unity's == also treats a
      // destroyed component as null, so a new one is made then.
      if (_instance == null)
      {
        GameObject numberCounter = new GameObject("NumberCounter");
        _instance = numberCounter.AddComponent<NumberCounter>();
      }

      return _instance;
    }
  }

  private Dictionary<Text, NumUpdateData> NumUpdateMap = new Dictionary<Text, NumUpdateData>();
  // Start is called before the first frame update
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
  }

  public void Stop(Text inNumText)
  {
    if (NumUpdateMap.ContainsKey(inNumText))
    {
      NumUpdateData nd = NumUpdateMap[inNumText];
      nd.Stop = true;
      if (nd.CoroutineHandler != null)
      {
        StopCoroutine(nd.CoroutineHandler);
      }

      // Writes the target and fires the callback at once, so a stopped count still ends on its
      // final value.
      SetNumUpdateToEnd(nd);
    }
  }

  NumUpdateData GetNumUpdateDataFromMap(Text inNumText)
  {
    NumUpdateData nd;
    if (NumUpdateMap.ContainsKey(inNumText))
    {
      nd = NumUpdateMap[inNumText];
    }
    else
    {
      nd = new NumUpdateData();
    }

    return nd;
  }

  public void SetTextCountTo(Text inNumText, long nTarget, float fDuration, string textFormat = "", System.Action onUpdateEnd = null)
  {
    Debug.Log("Start Num:" + inNumText.text + "; Target Num:" + nTarget);
    Stop(inNumText);
    NumUpdateData nd = new NumUpdateData();
    nd.Stop = false;
    string sStartTxt = inNumText.text.Replace(",", "");
    sStartTxt.Trim();
    if (string.IsNullOrEmpty(sStartTxt)) sStartTxt = "0";
    nd.StartNum = (long)System.Convert.ToDouble(sStartTxt);

    // When the start equals the target no count starts, and onUpdateEnd is called at once.
    if (nd.StartNum == nTarget)
    {
      if (null != onUpdateEnd) onUpdateEnd();
      return;
    }

    nd.CurNumText = inNumText;
    nd.TargetNum = nTarget;
    nd.Duration = fDuration;
    nd.TextFormat = textFormat;
    if (null != onUpdateEnd)
    {
      nd.OnUpdateEnd = onUpdateEnd;
    }

    Debug.Log("Start Num:" + nd.StartNum + "; Target Num:" + nd.TargetNum);

    // Stop removed any prior entry, so this normally holds. The entry is added before the
    // coroutine starts: a count of no duration ends inside StartCoroutine and removes it there.
    if (!NumUpdateMap.ContainsKey(inNumText))
    {
      NumUpdateMap.Add(inNumText, nd);
      nd.CoroutineHandler = StartCoroutine(CountTo(nd));
      // Writes the coroutine handle back, because nd is a struct copy and the entry added above
      // lacks it.
      if (NumUpdateMap.ContainsKey(inNumText)) NumUpdateMap[inNumText] = nd;
    }
  }

  void SetTextByFormat(Text inNumText, long nNum, string textFormat)
  {
    if (string.IsNullOrEmpty(textFormat))
    {
      inNumText.text = "" + nNum;
      return;
    }

    inNumText.text = nNum.ToString(textFormat);
  }

  IEnumerator CountTo(NumUpdateData nud)
  {
    if (nud.CurNumText == null)
      yield return true;

    for (float timer = 0f; timer < nud.Duration && nud.Stop == false; timer += Time.deltaTime)
    {
      float progress = timer / nud.Duration;

      // Mathf.Lerp works on floats: from 100 to 200 over 2 s, at timer 0.5 progress is 0.25 and
      // the text shows 125; values above 16,777,216 are rounded during the count.
      SetTextByFormat(nud.CurNumText, (long)Mathf.Lerp(nud.StartNum, nud.TargetNum, progress), nud.TextFormat);

      yield return null;
    }

    SetNumUpdateToEnd(nud);
  }

  void SetNumUpdateToEnd(NumUpdateData nud)
  {
    SetTextByFormat(nud.CurNumText, nud.TargetNum, nud.TextFormat);
    if (nud.OnUpdateEnd != null)
    {
      nud.OnUpdateEnd();
    }

    NumUpdateMap.Remove(nud.CurNumText);
  }
}

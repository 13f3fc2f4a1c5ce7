/*
 * Runs the same count-up animation for TextMeshProUGUI labels: SetTextCountTo stops any count on
 * the label, parses its text as the start and starts CountTo, which steps the value each frame and
 * ends in SetNumUpdateToEnd. The default format "#,##0" groups digits, and the comma stripping in
 * SetTextCountTo lets that grouped text be parsed again on the next call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NumberCounterForTM : MonoBehaviour
{
  private struct NumUpdateData
  {
    public TextMeshProUGUI CurNumText;
    public float Duration;
    public long StartNum;
    public long TargetNum;
    public bool Stop;
    public string TextFormat;
    public Coroutine CoroutineHandler;
    public System.Action OnUpdateEnd;
  }

  private static NumberCounterForTM _instance;

  public static NumberCounterForTM Instance
  {
    get
    {
      if (_instance == null)
      {
        // The object is named NumberCounter, the same name the Text-based counter gives its own
        // object.
        GameObject numberCounter = new GameObject("NumberCounter");
        _instance = numberCounter.AddComponent<NumberCounterForTM>();
      }

      return _instance;
    }
  }

  private Dictionary<TextMeshProUGUI, NumUpdateData> NumUpdateMap = new Dictionary<TextMeshProUGUI, NumUpdateData>();
  // Start is called before the first frame update
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
  }

  public void Stop(TextMeshProUGUI inNumText)
  {
    if (NumUpdateMap.ContainsKey(inNumText))
    {
      NumUpdateData nd = NumUpdateMap[inNumText];
      nd.Stop = true;
      if (nd.CoroutineHandler != null)
      {
        StopCoroutine(nd.CoroutineHandler);
      }

      SetNumUpdateToEnd(nd);
    }
  }

  NumUpdateData GetNumUpdateDataFromMap(TextMeshProUGUI inNumText)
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

  /// <summary>
  /// A fDuration of 0 or less skips the loop in CountTo, so the text jumps straight to nTarget.
  /// </summary>
  public void SetTextCountTo(TextMeshProUGUI inNumText, long nTarget, float fDuration, string textFormat = "#,##0", System.Action onUpdateEnd = null)
  {
    Debug.Log("Start Num:" + inNumText.text + "; Target Num:" + nTarget);
    Stop(inNumText);
    NumUpdateData nd = new NumUpdateData();
    nd.Stop = false;
    string sStartTxt = inNumText.text.Replace(",", "");
    sStartTxt.Trim();
    if (string.IsNullOrEmpty(sStartTxt)) sStartTxt = "0";
    nd.StartNum = (long)System.Convert.ToDouble(sStartTxt);

    // No animation when the shown number already equals the target; onUpdateEnd is called at once.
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
    // The entry is stored in the map before the coroutine is started.
    if (!NumUpdateMap.ContainsKey(inNumText))
    {
      NumUpdateMap.Add(inNumText, nd);
      nd.CoroutineHandler = StartCoroutine(CountTo(nd));
      // nd is a copy of the stored struct, so this puts the coroutine handle into the map; the
      // check skips it when the count already ended and removed the entry.
      if (NumUpdateMap.ContainsKey(inNumText)) NumUpdateMap[inNumText] = nd;
    }
  }

  void SetTextByFormat(TextMeshProUGUI inNumText, long nNum, string textFormat)
  {
    if (string.IsNullOrEmpty(textFormat))
    {
      inNumText.text = "" + nNum;
      return;
    }

    // Uses .NET custom numeric formatting, so 1234567 with "#,##0" gives 1,234,567 under an
    // English culture.
    inNumText.text = nNum.ToString(textFormat);
  }

  IEnumerator CountTo(NumUpdateData nud)
  {
    if (nud.CurNumText == null)
      yield return true;

    // timer grows by Time.deltaTime each frame, so the loop spans roughly Duration seconds of
    // frames; it never reaches progress 1, which SetNumUpdateToEnd covers.
    for (float timer = 0f; timer < nud.Duration && nud.Stop == false; timer += Time.deltaTime)
    {
      float progress = timer / nud.Duration;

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

    // Removal comes after the callback, so the entry is still in the map while onUpdateEnd runs.
    NumUpdateMap.Remove(nud.CurNumText);
  }
}

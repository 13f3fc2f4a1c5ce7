/*
 * Writes a chip amount or an "x" multiplier into a lucky wheel item's Text, finding a child Text
 * on first use when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckyWheelItem : MonoBehaviour
{
   public Text MoneyText;
   public Color FontColor;

   // Use this for initialization
   void Start()
   {
   }

   // Update is called once per frame
   void Update()
   {
   }

   public void SetMoneText(long moneyNum)
   {
      if (MoneyText == null)
      {
         MoneyText= GetComponentInChildren<Text>();
      }

      MoneyText.text = "" + moneyNum;
   }

   /// <summary>
   /// Only this path sets fontSize (default 31) and FontColor.
   /// </summary>
   public void SetMultiplierText(int multiplier, int fontSize = 31)
   {
      if (MoneyText == null)
      {
         MoneyText= GetComponentInChildren<Text>();
      }
      MoneyText.fontSize = fontSize;
      MoneyText.color = FontColor;
      MoneyText.text = "x" + multiplier;
   }
}

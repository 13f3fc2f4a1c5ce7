// Stand-in for TextMesh Pro (TMPro): a UI text that keeps its text, formatted by SetText as
// TextMesh Pro formats it ("{0}", "{0:2}" for two decimals), and its colour.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] string m_text = "";
		public float fontSize = 36f;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public float alpha
		{
			get { return color.a; }
			set { var c = color; c.a = value; color = c; }
		}

		public void SetText(string sourceText) { text = sourceText; }

		/// <summary>"{i}" or "{i:d}" take the i-th argument with d decimals.</summary>
		public void SetText(string sourceText, float arg0, float arg1 = 0f, float arg2 = 0f)
		{
			var args = new[] { arg0, arg1, arg2 };
			text = Regex.Replace(sourceText, @"\{(\d)(?::(\d))?\}", m =>
			{
				var v = args[m.Groups[1].Value[0] - '0'];
				int decimals = m.Groups[2].Success ? m.Groups[2].Value[0] - '0' : 0;
				return v.ToString("F" + decimals, CultureInfo.InvariantCulture);
			});
		}
	}

	public class TextMeshProUGUI : TMP_Text { }
}

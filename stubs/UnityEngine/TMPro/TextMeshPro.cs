// Stand-in for TextMesh Pro (TMPro): a UI text that keeps its text and its colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : Graphic
	{
		[SerializeField] string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public void SetText(string sourceText) { text = sourceText; }
	}
}

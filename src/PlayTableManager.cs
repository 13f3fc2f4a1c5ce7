using System.Collections;
using Assets.Casino.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pay table popup on PopupCanvas/InfoPanel. Opening it for a slot shows the panel and loads
/// that slot's pay table picture from AppClient.PlayTableURI; closing it puts the panel away.
/// </summary>
public class PlayTableManager : MonoBehaviour
{
	public Image PlayTableImage;

	public void OpenPlayTable(string slotId)
	{
		gameObject.SetActive(true);
		transform.localPosition = Vector3.zero;
		StartCoroutine(LoadPlayTable(AppClient.PlayTableURI + slotId + ".png"));
	}

	IEnumerator LoadPlayTable(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Play table " + url + ": " + www.error);
			yield break;
		}
		Texture2D texture = new Texture2D(2, 2);
		www.LoadImageIntoTexture(texture);
		PlayTableImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	public void Close()
	{
		StopAllCoroutines();
		transform.localPosition = Vector3.up * 800;
		gameObject.SetActive(false);
	}
}

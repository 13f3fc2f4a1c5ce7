/*
 * Keeps one message box across scene loads and exposes it through a static Instance.
 */
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using UnityEngine;
using UnityEngine.UI;

public class PopupUIManager : MonoBehaviour
{
    private static PopupUIManager _instance = null;
    public GameObject MessageBoxObj;
    public Text MessageBoxText;

    public static PopupUIManager Instance
    {
        get
        {
            return _instance;
        }
    }

	void Start () {
        // Instance stays null until Start runs, and each later Start overwrites it with the newer
        // component.
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

	void Update () {
		
	}

    public void ShowMessageBox(string text)
    {
        MessageBoxText.text = text;
        MessageBoxObj.SetActive(true);
    }

    public void HideMessageBox()
    {
        MessageBoxObj.SetActive(false);
    }
}

/*
 * Shows or hides one panel and mirrors its visibility in the shared MenuManager.PopUpActivated
 * flag, which is cleared on Awake and read elsewhere to hold back further pop-ups.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class PopUpPanel : MonoBehaviour
{
	public GameObject DisplayPanel;
	void Awake()
	{
		DisplayPanel.SetActive(false);
		MenuManager.Instance.PopUpActivated = false;
	}

	public void OpenPanelPressed()
	{
		DisplayPanel.SetActive(true);
		MenuManager.Instance.PopUpActivated = true;
	}

	public void ClosePanelPressed()
	{
		DisplayPanel.SetActive(false);
		MenuManager.Instance.PopUpActivated = false;
	}
}

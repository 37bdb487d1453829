/*
 * Handles the credits screen's buttons. Each plays a click, then either opens the settings panel
 * or transitions back to the title screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : MonoBehaviour
{
	[SerializeField] private Button settingsButton;
	[SerializeField] private Button closeButton;

	public void SettingsButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ScreenManager.Instance.ShowSettingsPanel();
	}

	public void CloseButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ScreenManager.Instance.DoGenericTransition(ScreenManager.Instance.ShowTitleScreen);
	}
}

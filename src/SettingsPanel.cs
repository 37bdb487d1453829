/*
 * Edits the audio volumes and the printing option. Each slider applies its value to the
 * SoundManager and the Player at once, but the settings are saved only when the panel closes.
 * After saving, the panel animates off and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SettingsPanel : MecanimEventHandler
{

	[SerializeField] Slider volumeSliderMusic;
	[SerializeField] Slider volumeSliderVoice;
	[SerializeField] Slider volumeSliderSFX;
	[SerializeField] Toggle printingToggle;
	[SerializeField] Button resetProgressButton;
	[SerializeField] Button closeButton;

	void OnEnable()
	{
		volumeSliderMusic.value = Player.Instance.MusicVolume;
		volumeSliderVoice.value = Player.Instance.VoiceVolume;
		volumeSliderSFX.value = Player.Instance.SfxVolume;
		// The toggle is inverted: on means printing is disabled, and PrintingToggle_OnValueChanged
		// writes the negation back.
		printingToggle.isOn = !Player.Instance.PrintingEnabled;

		// Runs on every enable, so the controls are refreshed from Player each time the panel
		// appears.
		TransitionOn();
	}

	void TransitionOn()
	{
		GetComponent<CanvasGroup>().interactable = false;

		animator.SetBool("IsOn", true);
		RegisterOnStateBegin(TransitionOnComplete, "On", DEFAULT_LAYER_NAME);
	}

	void TransitionOnComplete()
	{
		UnRegisterOnStateBegin(TransitionOnComplete, "On", DEFAULT_LAYER_NAME);
		GetComponent<CanvasGroup>().interactable = true;
	}

	void TransitionOff()
	{
		GetComponent<CanvasGroup>().interactable = false;

		animator.SetBool("IsOn", false);
		RegisterOnStateBegin(TransitionOffComplete, "Off", DEFAULT_LAYER_NAME);
	}

	void TransitionOffComplete()
	{
		UnRegisterOnStateBegin(TransitionOffComplete, "Off", DEFAULT_LAYER_NAME);

		Destroy(gameObject);
	}

	public void VolumeSliderMusic_OnValueChanged(float value)
	{
		SoundManager.Instance.MusicVolume = value;
		Player.Instance.MusicVolume = value;
	}

	public void VolumeSliderSFX_OnValueChanged(float value)
	{
		SoundManager.Instance.SfxVolume = value;
		Player.Instance.SfxVolume = value;
	}

	/// <summary>
	/// Plays a sample click on release rather than on each value change, so the new level is heard
	/// once.
	/// </summary>
	public void VolumeSliderSFX_OnHandleReleased()
	{
		SoundManager.Instance.PlaySFX("click");
	}

	public void VolumeSliderVoice_OnValueChanged(float value)
	{
		SoundManager.Instance.VoiceVolume = value;
		Player.Instance.VoiceVolume = value;
	}

	public void VolumeSliderVoice_OnHandleReleased()
	{
		// Plays a test voice line at the new voice volume.
		SoundManager.Instance.PlayVO("SoundTestVoice", null);
	}

	public void PrintingToggle_OnValueChanged()
	{
		SoundManager.Instance.PlaySFX("click");
		Player.Instance.PrintingEnabled = !printingToggle.isOn;
	}

	public void ResetProgressButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		Player.Instance.ResetProgress();
	}

	public void CloseButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		Player.Instance.Save();
		TransitionOff();
	}

}

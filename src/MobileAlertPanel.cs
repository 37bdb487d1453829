/*
 * A reusable alert that animates in and out through the IsOn animator flag. It is activated by
 * TransitionOn and deactivated only once the Off state begins, so it can be shown again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MobileAlertPanel : MecanimEventHandler
{

	[SerializeField] Button closeButton;

	/// <summary>
	/// Drops both state callbacks in case the object is destroyed partway through a transition.
	/// </summary>
	private void OnDestroy()
	{
		UnRegisterOnStateBegin(TransitionOnComplete, "On", DEFAULT_LAYER_NAME);
		UnRegisterOnStateBegin(TransitionOffComplete, "Off", DEFAULT_LAYER_NAME);
	}

	public void TransitionOn()
	{
		gameObject.SetActive(true);
		GetComponent<CanvasGroup>().interactable = false;

		animator.SetBool("IsOn", true);
		RegisterOnStateBegin(TransitionOnComplete, "On", DEFAULT_LAYER_NAME);
	}

	public void TransitionOff()
	{
		GetComponent<CanvasGroup>().interactable = false;

		animator.SetBool("IsOn", false);
		RegisterOnStateBegin(TransitionOffComplete, "Off", DEFAULT_LAYER_NAME);
	}

	void TransitionOnComplete()
	{
		UnRegisterOnStateBegin(TransitionOnComplete, "On", DEFAULT_LAYER_NAME);
		GetComponent<CanvasGroup>().interactable = true;
	}

	void TransitionOffComplete()
	{
		UnRegisterOnStateBegin(TransitionOffComplete, "Off", DEFAULT_LAYER_NAME);
		gameObject.SetActive(false);
	}

	public void CloseButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		TransitionOff();
	}
}

/*
 * Raises onNotify when the pointer clicks or finishes a drag on this object. It fires at most once
 * per frame, because Update clears the notified flag every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PointerReleaseNotifier : MonoBehaviour, IPointerClickHandler, IEndDragHandler
{
	[System.Serializable]
	public class NotifyEvent : UnityEvent { }

	bool notified;

	public NotifyEvent onNotify;

	public void Notify()
	{
		if (!notified)
		{
			notified = true;
			onNotify.Invoke();
		}
	}

	public void Update()
	{
		notified = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		Notify();
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		Notify();
	}
}

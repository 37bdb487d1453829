/*
 * Switches the system cursor to a custom texture while the pointer hovers this object, and
 * restores the default when the pointer leaves or the object is disabled. isMouseOver tracks
 * hovering, and isCursorActive tracks whether the custom cursor is applied. ApplyCursor and
 * ResetCursor only act when that flag actually changes, so repeated calls are harmless.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RolloverCursor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	Vector2 cursorPivot = Vector2.zero;

	bool isMouseOver;
	bool isCursorActive;
	[SerializeField]
	Texture2D cursorTexture;

	void OnEnable()
	{
		isMouseOver = false;
		isCursorActive = false;
	}

	void OnDisable()
	{
		EndHover();
	}

	/// <summary>
	/// Checked every frame so the cursor follows changes to the Selectable's interactable state
	/// while the pointer stays over the object.
	/// </summary>
	void Update()
	{
		if (isMouseOver)
		{
			if (isCursorActive)
			{
				if (!IsInteractable())
					ResetCursor();
			}
			else if (IsInteractable())
				ApplyCursor();
		}
	}

	public void SetCursor(Texture2D texture, Vector2 pivot)
	{
		cursorTexture = texture;
		cursorPivot = pivot;
		// Cleared so that ApplyCursor sets the new texture while hovered.
		isCursorActive = false;
		if (isMouseOver)
			ApplyCursor();
	}
	public void SetCursor(Texture2D texture)
	{
		SetCursor(texture, Vector2.zero);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		StartHover();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		EndHover();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		RefreshHover();
	}

	bool IsInteractable()
	{
		Selectable selectable = gameObject.GetComponent<Selectable>();
		// An object with no Selectable counts as interactable.
		return !selectable || selectable.IsInteractable();
	}

	void RefreshHover()
	{
		if (isMouseOver && IsInteractable())
			ApplyCursor();
		else
			ResetCursor();
	}

	void StartHover()
	{
		if (!isMouseOver)
		{
			isMouseOver = true;
			if (IsInteractable())
				ApplyCursor();
		}
	}

	void EndHover()
	{
		if (isMouseOver)
		{
			isMouseOver = false;
			ResetCursor();
		}
	}

	void ApplyCursor()
	{
		if (!isCursorActive)
		{
			isCursorActive = true;
			// The flag still changes on mobile platforms, but the system cursor is left alone
			// there.
			if (!Application.isMobilePlatform)
				Cursor.SetCursor(cursorTexture, cursorPivot, CursorMode.Auto);
		}
	}

	void ResetCursor()
	{
		if (isCursorActive)
		{
			isCursorActive = false;
			if (!Application.isMobilePlatform)
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		}
	}
}

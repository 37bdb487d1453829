/*
 * Builds a row of page indicator dots between a previous and a next button, all as children of
 * this object. One selected element is moved among the sibling positions to mark the current page.
 * Unselected copies fill the other places, and the template unselected element itself counts as
 * one of those dots. Setting SelectedPageIndex moves the selected dot, updates which buttons can
 * be pressed and raises onPageSelected; setting it to the same value does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PageSelector : MonoBehaviour
{
	[SerializeField]
	Button prevButton;
	[SerializeField]
	Button nextButton;
	[SerializeField]
	GameObject selectedPageElement;
	[SerializeField]
	GameObject unselectedPageElement;

	[SerializeField, Range(1, 255)]
	int pageCount = 1;
	[SerializeField]
	bool wrapPages;

	List<GameObject> unselectedElementCopies = new List<GameObject>();
	int selectedPageIndex;

	public event Action<int> onPageSelected;

	public int PageCount {
		get { return pageCount; }
		set { pageCount = value; InitPageElements(); }
	}
	public int SelectedPageIndex {
		get { return selectedPageIndex; }
		set {
			if (selectedPageIndex == value)
				return;
			selectedPageIndex = value;
			RefreshPageSelection();
			if (onPageSelected != null)
				onPageSelected(value);
		}
	}
	public bool WrapPages {
		get { return wrapPages; }
		set {
			if (wrapPages == value)
				return;
			wrapPages = value;
			RefreshButtonsEnabled();
		}
	}

	private void Awake()
	{
		if (!prevButton || !nextButton || !selectedPageElement || !unselectedPageElement)
			throw new UnityException("Missing PageSelector field values");
		
		// The prev button goes first here and the next button goes last in InitPageElements, so
		// sibling index selectedPageIndex + 1 puts the selected dot in page order. Page 0 sits at
		// index 1, just after prev.
		prevButton.transform.SetAsFirstSibling();
		prevButton.onClick.AddListener(() => PrevButton_OnClick());
		nextButton.onClick.AddListener(() => NextButton_OnClick());
		InitPageElements();
	}

	private void InitPageElements()
	{
		// The selected element and the template unselected element already stand for two pages, so
		// only pageCount - 2 copies are needed. For example, 5 pages means 3 copies. With a single
		// page the template is hidden and only the selected dot shows.
		int numCopies = Mathf.Max(pageCount - 2, 0);
		while (unselectedElementCopies.Count < numCopies)
		{
			GameObject unselectedCopy = Instantiate(unselectedPageElement);
			unselectedCopy.transform.SetParent(transform, false);
			unselectedCopy.SetActive(true);
			unselectedElementCopies.Add(unselectedCopy);
		}
		while (unselectedElementCopies.Count > numCopies)
		{
			GameObject unselectedCopy = unselectedElementCopies[unselectedElementCopies.Count - 1];
			unselectedElementCopies.RemoveAt(unselectedElementCopies.Count - 1);
			Destroy(unselectedCopy);
		}
		unselectedPageElement.SetActive(pageCount > 1);
		nextButton.transform.SetAsLastSibling();
		RefreshPageSelection();
	}
	private void RefreshPageSelection()
	{
		selectedPageElement.transform.SetSiblingIndex(selectedPageIndex + 1);
		RefreshButtonsEnabled();
	}
	private void RefreshButtonsEnabled()
	{
		// With wrapping, both buttons work whenever there is more than one page. Without it, they
		// turn off at the ends: on page 0 of 3, only prev is disabled.
		if (wrapPages)
		{
			bool enabled = pageCount > 1;
			prevButton.interactable = nextButton.interactable = enabled;
		}
		else
		{
			prevButton.interactable = selectedPageIndex > 0;
			nextButton.interactable = selectedPageIndex < pageCount - 1;
		}
	}

	private void PrevButton_OnClick()
	{
		// The click handlers wrap around by themselves. When wrapPages is off, it is the disabled
		// buttons at the ends that stop a wrap from happening.
		SelectedPageIndex = (SelectedPageIndex == 0) ? PageCount - 1 : SelectedPageIndex - 1;
	}
	private void NextButton_OnClick()
	{
		SelectedPageIndex = (SelectedPageIndex == PageCount - 1) ? 0 : SelectedPageIndex + 1;
	}
}

/*
 * Shows tutorial text with a typewriter reveal and matching voice-over, either as one message or
 * as a list of pages advanced by clicking the panel. Each page runs ShowTextRoutine, which
 * NextPage stops before starting the next page. Clicking past the last page, or clicking at all in
 * single-message mode, destroys the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TutorialMessagePanel : MonoBehaviour, IPointerClickHandler
{

    [SerializeField] Text messageField;
    [SerializeField] GameObject pageIndicator;
    [SerializeField] Animator transitionAnimator;

    List<TutorialText> textList;
    int currentTextIndex = -1;
    int currentCharIndex = -1;

    public void Init(TutorialText text)
    {
        // A null list means the first click goes straight to the destroy branch of NextPage.
        textList = null;
        currentTextIndex = -1;

        pageIndicator.SetActive(false);

        SoundManager.Instance.StopVO();
        StopCoroutine("ShowTextRoutine");
        StartCoroutine("ShowTextRoutine", text);
    }

    public void Init(List<TutorialText> textList)
    {
        this.textList = textList;
        currentTextIndex = -1;

        pageIndicator.SetActive(false);

        NextPage();
    }
    
    void NextPage()
    {
        SoundManager.Instance.StopVO();
        StopCoroutine("ShowTextRoutine");

        // The index is pre-incremented, so the first call from Init moves from -1 to page 0; the
        // indicator shows only while a later page exists.
        if (textList != null && ++currentTextIndex < textList.Count)
        {
            pageIndicator.SetActive(currentTextIndex < textList.Count - 1);
            StartCoroutine("ShowTextRoutine", textList[currentTextIndex]);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    System.Collections.IEnumerator ShowTextRoutine(TutorialText text)
    {
        // Waits until the transition animator's layer 0 state has played through once
        // (normalizedTime reaches 1) before speaking; without an animator it waits a single frame.
        if (transitionAnimator)
        {
            AnimatorStateInfo info;
            while (true)
            {
                yield return null;
                info = transitionAnimator.GetCurrentAnimatorStateInfo(0);
                if (info.normalizedTime >= 1)
                {
                    break;
                }
            }
        }
        else
        {
            yield return null;
        }

        SoundManager.Instance.PlayVO(text.VoiceID, messageField);

        currentCharIndex = 0;
        // Reveals one more character per frame, so "Hi" shows "H" and then "Hi".
        while (currentCharIndex < text.Text.Length)
        {
            messageField.text = text.Text.Substring(0, ++currentCharIndex);
            yield return null;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SoundManager.Instance.PlaySFX("click");
        NextPage();
    }
}

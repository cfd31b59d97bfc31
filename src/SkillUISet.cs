/*
 * Holds the skill buttons for one entity and fades the whole group in or out. Initialize creates
 * one SkillUIController per entry in the entity's active skill list, each placed at its slot index
 * over a placeholder entry. SetActive switches input on the two canvas groups and plays the
 * visibility tweens. Hiding is finished by a coroutine that deactivates the GameObject after the
 * tween's duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillUISet : MonoBehaviour
{
    public bool IsActive { get; private set; }

    public SkillUIController SkillUIControllerPrefab;
    public Transform Holder;

    public UITweener VisibilityTweener;
    public UITweener SkillSetVisibilityTweener;

    public CanvasGroup CanvasGroup;
    public CanvasGroup SkillSetCanvasGroup;
    public Transform SkillHolder;

    public List<GameObject> DummyEntries = new List<GameObject>();
    public List<SkillUIController> SkillUIControllers = new List<SkillUIController>();

    private void Awake()
    {
        // Starts hidden and non-interactive. Setting IsActive to false means the first
        // SetActive(true) is not skipped by the guard.
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;
        VisibilityTweener.ResetToBeginning();

        SkillSetCanvasGroup.blocksRaycasts = false;
        SkillSetCanvasGroup.interactable = false;
        SkillSetVisibilityTweener.ResetToBeginning();

        IsActive = false;
    }

    private void CreateSkillButton(EntityController entityController, int skillIndex)
    {
        // Placeholders exist only for the first DummyEntries.Count slots, so extra skills get a
        // button with no placeholder to hide.
        if (DummyEntries.Count > skillIndex)
        {
            DummyEntries[skillIndex].SetActive(false);
        }

        var newSkillButton = Instantiate(SkillUIControllerPrefab.gameObject);
        newSkillButton.transform.SetParent(Holder, false);
        // The sibling index matches the skill index, so skill 2 sits third under Holder.
        newSkillButton.transform.SetSiblingIndex(skillIndex);
        var skillUIController = newSkillButton.GetComponent<SkillUIController>();
        skillUIController.Initialize(entityController, skillIndex);
        SkillUIControllers.Add(skillUIController);
    }

    public void Initialize(EntityController entityController)
    {
        for (int i = 0; i < entityController.SkillController.ActiveSkillList.Count; i++)
        {
            CreateSkillButton(entityController, i);
        }
    }

    public void SetActive(bool active)
    {
        if (IsActive == active)
        {
            return;
        }

        if (active)
        {
            // Stopping coroutines cancels a pending Deactivate_IE, which would otherwise disable
            // the GameObject just after it was shown again.
            StopAllCoroutines();
            gameObject.SetActive(true);
            CanvasGroup.interactable = true;
            CanvasGroup.blocksRaycasts = true;

            VisibilityTweener.PlayForward();

            OnPress_SkillSetButton();
        }
        else
        {
            CanvasGroup.interactable = false;
            CanvasGroup.blocksRaycasts = false;

            StartCoroutine(Deactivate_IE());

            OnRelease_SkillSetButton();
        }

        IsActive = active;
    }

    public void OnPress_SkillSetButton()
    {
        SkillSetCanvasGroup.blocksRaycasts = true;
        SkillSetCanvasGroup.interactable = true;
        SkillSetVisibilityTweener.PlayForward();
    }

    public void OnRelease_SkillSetButton()
    {
        SkillSetCanvasGroup.blocksRaycasts = false;
        SkillSetCanvasGroup.interactable = false;
        SkillSetVisibilityTweener.PlayReverse();
    }

    IEnumerator Deactivate_IE()
    {
        VisibilityTweener.PlayReverse();

        // The duration is waited out in seconds, so the object is disabled only after the reverse
        // fade has had time to finish.
        yield return new WaitForSeconds(VisibilityTweener.duration);

        gameObject.SetActive(false);
        yield break;
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the tutorial steps (SubTutorial_*): a step runs when ShouldStartTutorial() matches the current step, showing
/// its dialogs and waiting for the taps it highlights.
/// </summary>
public abstract class ATutorialController : MonoBehaviour
{
    public bool IsRunning { get; private set; }

    protected abstract bool ShouldStartTutorial();

    protected abstract IEnumerator DoTutorial_IE();

    // In MainScene the due step starts once the world is ready and no dialog covers the screen.
    protected void Start()
    {
        StartCoroutine(Launch_IE());
    }

    private IEnumerator Launch_IE()
    {
        while (!MonoSingleton<WorldManager>.GetInstance.IsReady || DialogManager.HasAnyDialogOpen())
        {
            yield return null;
        }
        SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();
    }

    // The steps look for menu controllers. A closed menu's object is inactive here (UIMenu), so the controller of a loaded
    // but closed menu is found among the inactive objects.
    protected static new T FindObjectOfType<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>() ?? Array.Find(Resources.FindObjectsOfTypeAll<T>(), x => x is Component && (x as Component).GetComponent<UIMenu>() != null);
    }

    public Coroutine TryStartTutorial()
    {
        if (IsRunning || !ShouldStartTutorial())
        {
            return null;
        }
        return StartCoroutine(Tutorial_IE());
    }

    private IEnumerator Tutorial_IE()
    {
        IsRunning = true;
        SimpleSingleton<TutorialUIController>.GetInstance.Activate();
        yield return StartCoroutine(DoTutorial_IE());
        IsRunning = false;
        // The step may have launched the next one, which keeps the overlay.
        if (!Array.Exists(FindObjectsOfType<ATutorialController>(), x => x.IsRunning))
        {
            SimpleSingleton<TutorialUIController>.GetInstance.Deactivate();
        }
    }

    protected void DisplayDialog(TutorialDialog dialog)
    {
        SimpleSingleton<TutorialUIController>.GetInstance.DisplayDialog(dialog);
    }

    protected Coroutine DisplayDialogs(List<TutorialDialog> dialogs)
    {
        return SimpleSingleton<TutorialUIController>.GetInstance.DoExplanation(dialogs);
    }

    protected void HideDialog()
    {
        SimpleSingleton<TutorialUIController>.GetInstance.HideDialog();
    }

    protected Coroutine DisplayTap(Component target, TutorialDialog dialog = null)
    {
        return StartCoroutine(DisplayTap_IE(target, dialog));
    }

    // The overlay lets only the highlighted object take the tap: the next tap on the screen presses it.
    private IEnumerator DisplayTap_IE(Component target, TutorialDialog dialog)
    {
        if (dialog != null)
        {
            DisplayDialog(dialog);
        }
        yield return SimpleSingleton<TutorialUIController>.GetInstance.DisplayTap(target.transform);
        if (dialog != null)
        {
            HideDialog();
        }
        Press(target.transform);
        // What the tap opens is loaded and opened before the step looks for it.
        yield return null;
        MainUI_PortalController portal = FindObjectOfType<MainUI_PortalController>();
        UIMenuManager menus = MonoSingleton<UIMenuManager>.GetInstance;
        while (menus.IsBusy || MonoSingleton<WorldManager>.GetInstance.HasLoadingLock(menus) || (portal != null && portal.IsSwitchingMenu))
        {
            yield return null;
        }
    }

    // The tap reaches the highlighted object as the editor wires it: its button, a deck row's sub card slot, or the
    // tap of the entry or icon it is.
    private static void Press(Transform target)
    {
        Button button = target.GetComponent<Button>();
        MainUI_Deck_CharacterEntry row = target.parent != null ? target.parent.GetComponent<MainUI_Deck_CharacterEntry>() : null;
        if (button != null)
        {
            button.onClick.Invoke();
        }
        else if (row != null && row.SubCardEntryHolders.Contains(target))
        {
            row.OnTap_SubCard(row.SubCardEntryHolders.IndexOf(target));
        }
        else
        {
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo tap = behaviour.GetType().GetMethod("OnTap_Entry", Type.EmptyTypes) ?? behaviour.GetType().GetMethod("OnTap", Type.EmptyTypes);
                if (tap != null)
                {
                    tap.Invoke(behaviour, null);
                }
            }
        }
    }
}

/*
 * Plays a pooled click animation under the pointer on each left mouse press. Start fills the pool
 * with five instances only when a prefab is assigned; otherwise it disables the component, so
 * LateUpdate stops polling. Each press takes an instance from the pool, and a coroutine places it,
 * shows it and later hides it.
 */
using UnityEngine;
using System.Collections;

public class InputTouchEffect : SimpleSingleton<InputTouchEffect>
{
    public bool IsActive { get; private set; }

    private const int FXPreloadCount = 5;
    public Animator ClickPrefabFX;
    public Transform Holder;
    public Canvas Canvas;

    private PoolSystem<Animator> ClickFXPool = new PoolSystem<Animator>();

    void Start()
    {
        if (ClickPrefabFX != null)
        {
            IsActive = true;
            ClickFXPool.GeneratePoolFromPrefab(ClickPrefabFX, FXPreloadCount, Holder);
        }

        enabled = IsActive;
    }

    void OnClick()
    {
        if (!IsActive)
        {
            return;
        }

        if (Camera.main != null)
        {
            Animator availableFX = ClickFXPool.Get();
            StartCoroutine(FX_IE(availableFX));
        }
    }

    IEnumerator FX_IE(Animator fxAnimator)
    {
        // ScreenToCanvas turns the pointer's screen position into the canvas's local space.
        fxAnimator.transform.localPosition = Canvas.ScreenToCanvas(Input.mousePosition);
        fxAnimator.gameObject.SetActive(true);
        yield return null;

        fxAnimator.transform.localScale = Vector3.one;
        // The one-frame yield above lets the newly activated animator update before its state is
        // read. The loop then ends once layer 0's normalizedTime passes 1, which is the end of its
        // first play-through.
        while (fxAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            yield return null;
        }

        fxAnimator.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OnClick();	
        }
    }
}

/*
 * Fades a menu's CanvasGroup in and out with coroutines, activating the GameObject before a
 * fade-in and deactivating it once a fade-out reaches zero. Initialize must run first, because
 * every other member reads the CanvasGroup it fetches.
 */
using System.Collections;
using UnityEngine;

public class MenuBehaviour : MonoBehaviour
{
    protected CanvasGroup canvasGroup;
    /// <summary>
    /// A full fade-in takes about a third of a second, and a full fade-out about a sixth.
    /// </summary>
    protected float appearSpeedCoeff = 3f;
    protected float disappearSpeedCoeff = 6f;
    private IEnumerator disappearRoutine;

    public virtual void Appear()
    {
        canvasGroup.interactable = true;
        // A fade-out still running would deactivate the menu just shown.
        if (disappearRoutine != null)
        {
            StopCoroutine(disappearRoutine);
        }
        SetActive(true);
        StartCoroutine(AppearRoutine());
    }

    protected virtual IEnumerator AppearRoutine()
    {
        float progress = 0f;
        canvasGroup.alpha = progress;

        while (progress < 1f)
        {
            progress += Time.deltaTime * appearSpeedCoeff;
            // SmoothStep clamps progress, so an overshoot such as 1.03 still gives alpha 1.
            canvasGroup.alpha = Mathf.SmoothStep(0f, 1f, progress);
            yield return null;
        }

        canvasGroup.interactable = true;
    }

    public virtual void Disappear()
    {
        // Unity cannot start a coroutine on an inactive object, so an already hidden menu is left
        // as it is.
        if (gameObject.activeInHierarchy)
        {
            disappearRoutine = DisappearRoutine();
            StartCoroutine(disappearRoutine);
        }
    }

    protected virtual IEnumerator DisappearRoutine()
    {
        // Starts from the current alpha, so a fade-out that cuts into a fade-in does not jump to
        // fully visible.
        float progress = canvasGroup.alpha;

        canvasGroup.interactable = false;

        while (progress > 0f)
        {
            progress -= Time.deltaTime * disappearSpeedCoeff;
            canvasGroup.alpha = Mathf.SmoothStep(0f, 1f, progress);
            yield return null;
        }

        SetActive(false);
    }

    public virtual void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public virtual void InstaAppear()
    {
        // Sets only the alpha. It neither activates the object nor makes it interactable.
        canvasGroup.alpha = 1f;
    }

    public virtual void Initialize()
    {
        canvasGroup = transform.GetComponent<CanvasGroup>();
    }
}

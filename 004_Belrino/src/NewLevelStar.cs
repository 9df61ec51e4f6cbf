/*
 * Plays star reveal animations and runs a stored callback when the animation reports a hit. An
 * index from 0 to 2 selects the trigger showStar1 to showStar3 or showBlue1 to showBlue3. OnHit
 * and OnHitBlue run the callback stored for that index, if there is one.
 */
using System;
using UnityEngine;

public class NewLevelStar : MonoBehaviour
{
    [SerializeField] private Animator animator;

    /// <summary>
    /// Three slots each, so only indices 0 to 2 are valid.
    /// </summary>
    private Action[] onHits = new Action[3];
    private Action[] onHitsBlue = new Action[3];

    public void ShowStar(int index, Action onHit)
    {
        animator.SetTrigger("showStar" + (index + 1));
        onHits[index] = onHit;
    }

    public void ShowBlueStar(int index, Action onHit)
    {
        animator.SetTrigger("showBlue" + (index + 1));
        onHitsBlue[index] = onHit;
    }

    public void OnHit(int index)
    {
        if (onHits[index] != null)
            onHits[index]();
    }

    public void OnHitBlue(int index)
    {
        if (onHitsBlue[index] != null)
            onHitsBlue[index]();
    }
}

/*
 * Shows a row of league badges with one league's sprite in the top slot. The first Init captures
 * the scene's sprites into sortedSprites, and later calls restore them from it. Without animation,
 * the league's sprite goes to the top slot and the rest keep their order. With animation, sprites
 * are swapped so the old league shows on top and the new one sits at the promotion or relegation
 * slot, and an animator trigger fires 0.4 s later. AnimationEnded turns the shine on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
  public class TournamentBadges : MonoBehaviour
  {
    [SerializeField]
    private SpriteRenderer topBadge;

    [SerializeField]
    private SpriteRenderer relegationBadge;

    [SerializeField]
    private SpriteRenderer promotionBadge;

    [SerializeField]
    private SpriteRenderer[] sortedBadges;

    [SerializeField]
    private GameObject shineGo;

    [SerializeField]
    private Animator animator;


    private Sprite[] sortedSprites;
    /// <summary>
    /// These are the positions of the three named renderers inside sortedBadges, or -1 if a
    /// renderer is not in the array.
    /// </summary>
    private int topIndex;
    private int relegationIndex;
    private int promotionIndex;


    public void Init(int league, bool shine, int animateFromLeague = -1 /* -1 means no animation */)
    {
      Assert.IsTrue(league < sortedBadges.Length, "league < sortedBadges.Length");
      Assert.IsTrue(league >= 0, "league >= 0");

      if (sortedSprites == null)
      {
        topIndex = Array.IndexOf(sortedBadges, topBadge);
        relegationIndex = Array.IndexOf(sortedBadges, relegationBadge);
        promotionIndex = Array.IndexOf(sortedBadges, promotionBadge);

        sortedSprites = new Sprite[sortedBadges.Length];

        for (var i = 0; i < sortedSprites.Length; i++)
        {
          sortedSprites[i] = sortedBadges[i].sprite;
        }
      }
      else
      {
        for (var i = 0; i < sortedSprites.Length; i++)
        {
          sortedBadges[i].sprite = sortedSprites[i];
        }
      }

      // A negative value or the same league means no change is shown.
      if (animateFromLeague < 0 || animateFromLeague == league)
      {
        if (animator.gameObject.activeInHierarchy)
        {
          animator.SetTrigger("reset");
        }

        SortWithTopToLeague(league);

        shineGo.SetActive(shine);
      }
      else
      {
        Reset();
        shineGo.SetActive(false);

        // A lower league index than before uses the relegation slot; a higher one uses the
        // promotion slot.
        var relativeIndex = league < animateFromLeague ? relegationIndex : promotionIndex;

        // When the new league is the top slot, this swap order still leaves the old league's
        // sprite on top. The reverse order would overwrite it.
        if (league == topIndex)
        {
          SwapSprites(league, relativeIndex);
          SwapSprites(animateFromLeague, topIndex);
        }
        else
        {
          SwapSprites(animateFromLeague, topIndex);
          SwapSprites(league, relativeIndex);
        }

        StartCoroutine(TriggerAnimation(league, animateFromLeague));
      }
    }

    /// <summary>
    /// For example, with five sprites, topIndex 2 and league 4, badges 0, 1, 3 and 4 get s0 to s3
    /// in order, and badge 2 gets s4.
    /// </summary>
    private void SortWithTopToLeague(int league)
    {
      var tempList = sortedSprites.ToList();
      tempList.RemoveAt(league);

      var j = 0;
      for (var i = 0; i < sortedBadges.Length; i++)
      {
        if (i == topIndex)
        {
          continue;
        }

        sortedBadges[i].sprite = tempList[j];
        j++;
      }

      sortedBadges[topIndex].sprite = sortedSprites[league];
    }

    private IEnumerator TriggerAnimation(int league, int preLeague)
    {
      yield return new WaitForSeconds(0.4f);
      animator.SetTrigger(league < preLeague ? "relegate" : "promote");
    }

    /// <summary>
    /// The source sprite comes from sortedSprites, not from the renderer, while the destination's
    /// current sprite moves to the source slot.
    /// </summary>
    private void SwapSprites(int sourceIndex, int destinationIndex)
    {
      var temp = sortedBadges[destinationIndex].sprite;
      sortedBadges[destinationIndex].sprite = sortedSprites[sourceIndex];
      sortedBadges[sourceIndex].sprite = temp;
    }

    public void AnimationEnded()
    {
      shineGo.SetActive(true);
    }

    private void Reset()
    {
      animator.SetTrigger("reset");

      for (var i = 0; i < sortedSprites.Length; i++)
      {
        sortedBadges[i].sprite = sortedSprites[i];
      }

      shineGo.SetActive(false);
    }
  }
}

/*
 * Shows a league badge and, for ranks that move a player up or down a league, an arrow, using
 * sprites looked up per league in LeagueAssets.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class LeagueBadge : MonoBehaviour
    {
        [SerializeField]
        private LeagueAssets assets;        

        [SerializeField]
        private SpriteRenderer badgeRenderer;

        [SerializeField]
        private SpriteRenderer arrowRenderer;

        private void Awake()
        {
            Assert.IsTrue(assets != null);
        }

        /// <summary>
        /// Ranks from 0 to PromotionRanks raise the league by one unless its value is at or above
        /// the enum name count minus two; with five names, leagues 0 to 2 go up. Ranks above
        /// TargetSize minus RelegationRanks lower any league above 0. The badge shows the changed
        /// league, and the arrow appears only for a non-negative rank that changed it.
        /// </summary>
        public void Init(LeagueClass league, int rank = -1)
        {
            int change = 0;
            if(rank <= LeaderboardBehaviour.PromotionRanks && rank >= 0)
            {
                // Promotion
                int maxLeague = System.Enum.GetNames(typeof(LeagueClass)).Length - 1;
                if ((int)league < maxLeague - 1)
                {                    
                    league = (LeagueClass)((int)league + 1);
                    change = 1;
                }                  
            }
            else if (rank > LeaderboardBehaviour.TargetSize - LeaderboardBehaviour.RelegationRanks &&
                (int)league > 0)
            {
                // Relegation
                change = -1;
                league = (LeagueClass)((int)league - 1);
            }
            
            badgeRenderer.enabled = league != LeagueClass.None;
            arrowRenderer.enabled = badgeRenderer.enabled && rank >= 0 && change != 0;

            if (league != LeagueClass.None)
            {
                Sprite bgS;
                Sprite upS;
                Sprite downS;
                assets.GetAssets(league, out bgS, out upS, out downS);
                badgeRenderer.sprite = bgS;
                arrowRenderer.sprite = change > 0 ? upS : downS;
            }
        }
    }
}

/*
 * Plain data for leaderboard rows: a ranking entry that adds rank, score, league and friend and
 * own flags to a Facebook user profile, and a basic profile of name and sprite ids.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class RankingEntry : FacebookUserProfile, IComparable
    {
        public int rank;
        public int score;
        public LeagueClass league;
        public string userId;
        public bool isFriend;
        public bool isOwn;
        
        public int CompareTo(object other)
        {
            Assert.IsTrue(other is RankingEntry);
            // Orders entries ascending by score.
            return score.CompareTo((other as RankingEntry).score);
        }
    }

    public class BaseProfile
    {
        public string profileName;
        public int profilePictureSpriteId;
        public int profileBorderSpriteId;
        public int selectedTileSetId;
    }
}

/*
 * Adds inspector-assigned tournament and info button references to the FTUEBaseData fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assert = UnityEngine.Assertions.Assert;
using Random = System.Random;

namespace Belrino.Mahjong
{
    public class TournamentFTUEData : FTUEBaseData
    {
        public Button tournamentButton;
        public Button infoButton;
    }
}

/*
 * Carries the challenges button reference that a tutorial step points at.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class ChallengesFTUEData : FTUEBaseData
    {
        public Button challengesButton;
    }
}

/*
 * Event data naming the special type of the power-up involved.
 */
using System;

namespace Belrino.Mahjong
{
    public class PowerUpEventArgs : EventArgs
    {
        public SpecialType PowerUpType { get; set; }
    }
}

/*
 * Serializable counts of random, bomb, hint and time specials for a level, each readable and
 * writable, with SpecialsCount giving their total.
 */
using UnityEngine;

namespace Belrino.Mahjong {

    [System.Serializable]
    public class SpecialDefinition {
		[SerializeField] private int randomSpecials;
		[SerializeField] private int bombSpecials;
		[SerializeField] private int hintSpecials;
		[SerializeField] private int timeSpecials;

		public int RandomSpecials {
			get {
				return randomSpecials;
			}
			set {
				randomSpecials = value;
			}
		}
		public int BombSpecials {
			get {
				return bombSpecials;
			}
			set {
				bombSpecials = value;
			}
		}
		public int HintSpecials {
			get {
				return hintSpecials;
			}
			set {
				hintSpecials = value;
			}
		}
		public int TimeSpecials {
			get {
				return timeSpecials;
			}
			set {
				timeSpecials = value;
			}
		}
		/// <summary>
		/// Recomputed on each read from the four properties, so setter changes show at once; for
		/// example 1 random, 2 bomb, 0 hint and 3 time give 6.
		/// </summary>
		public int SpecialsCount {
			get {
				return RandomSpecials + BombSpecials + HintSpecials + TimeSpecials;
			}
		}

        public SpecialDefinition(int randomSpecials, int bombSpecials, int hintSpecials, int timeSpecials) {
			this.randomSpecials = randomSpecials;
			this.bombSpecials = bombSpecials;
			this.hintSpecials = hintSpecials;
			this.timeSpecials = timeSpecials;
		}
        /// <summary>
        /// Leaves all four counts at zero, so SpecialsCount is 0.
        /// </summary>
        public SpecialDefinition() {}
    }
}

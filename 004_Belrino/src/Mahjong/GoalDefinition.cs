/*
 * Serializable goal counts for a level: face, golden and teddy tiles to clear, trunks to pack and
 * seconds for timed clearing, each read and written through a plain property.
 */
using System;
using UnityEngine;

namespace Belrino.Mahjong {

	[Serializable]
	public class GoalDefinition {
		[SerializeField] private int faceTilesToClear;
		[SerializeField] private int goldenTilesToClear;
		[SerializeField] private int trunksToPack;
		[SerializeField] private int teddyTilesToClear;
		[SerializeField] private float timedSecondsToClear;

        public int FaceTilesToClear {
			get {
				return this.faceTilesToClear;
			}
			set {
				this.faceTilesToClear = value;
			}
        }
        public int GoldenTilesToClear {
	        get {
		        return this.goldenTilesToClear;
	        }
	        set {
		        this.goldenTilesToClear = value;
	        }
        }
        public int TrunksToPack {
	        get {
		        return this.trunksToPack;
	        }
	        set {
		        this.trunksToPack = value;
	        }
        }

        public int TeddyTilesToClear {
	        get {
		        return this.teddyTilesToClear;
	        }
	        set {
		        this.teddyTilesToClear = value;
	        }
        }

        public float TimedSecondsToClear {
	        get {
		        return this.timedSecondsToClear;
	        }
	        set {
		        this.timedSecondsToClear = value;
	        }
        }

        /// <summary>
        /// The parameters come in a different order from the fields: teddy tiles and seconds come
        /// before trunksToPack, which is last, so callers passing them by position must follow this
        /// order.
        /// </summary>
        public GoalDefinition(int faceTilesToClear, int goldenTilesToClear, int teddyTilesToClear , float timedSecondsToClear , int trunksToPack) {
			this.faceTilesToClear = faceTilesToClear;
			this.goldenTilesToClear = goldenTilesToClear;
            this.teddyTilesToClear = teddyTilesToClear;
			this.timedSecondsToClear = timedSecondsToClear;
			this.trunksToPack = trunksToPack;
		}

        /// <summary>
        /// Leaves every goal at zero until a setter or the serializer assigns it.
        /// </summary>
        public GoalDefinition() {}
    }
}

/*
 * Turns a serialized list of pairs, each an FTUE type name and a world level index, into lookup
 * tables that are built by Init on the first query. Init resolves each name with Type.GetType,
 * groups the types by level, records each type's level, and pulls out the levels of the power-up,
 * power-up time, profile and three boost FTUEs. Every public accessor runs Init if its table is
 * still null, so callers need no setup step first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belrino.Mahjong;
using System.Linq;

namespace Belrino.Mahjong {
	[Serializable]
	public class FTUEData : ScriptableObject {

		public WorldLevelIndex PowerUpFTUEIndex {
			get {
				if (ftueDict == null) {
					Init();
				}
				return powerUpFTUEIndex;
			}
			private set { powerUpFTUEIndex = value; }
		}

		public WorldLevelIndex PowerUpTimeFTUEIndex {
			get {
				if (ftueDict == null) {
					Init();
				}
				return powerUpTimeFTUEIndex;
			}
			private set { powerUpTimeFTUEIndex = value; }
		}

		public WorldLevelIndex ProfileFTUEIndex {
			get {
				if (ftueDict == null) {
					Init();
				}
				return profileFTUEIndex;
			}
			private set { profileFTUEIndex = value; }
		}

		/// <summary>
		/// Returns the default WorldLevelIndex when no FTUE for that boost was listed, because
		/// TryGetValue leaves index at its default.
		/// </summary>
		public WorldLevelIndex GetBoostFTUEIndex(BoostTypes type) {
			if(boostIndices == null) {
				Init();
			}
			WorldLevelIndex index;
			boostIndices.TryGetValue(type, out index);
			return index;
		}

		public bool HasFTUE<T>(WorldLevelIndex index) where T : FTUEBase {
			if (ftueDict == null) {
				Init();
			}
			
			List<Type> ftues;
			if (ftueDict.TryGetValue(index, out ftues)) {
				return ftues.Any(t => t == typeof(T));
			}
			return false;
		}

		/// <summary>
		/// True for a type that has no listed level; otherwise true only on levels strictly after
		/// it, so on the FTUE's own level this is false.
		/// </summary>
		public bool IsOverFTUELevel<T>(WorldLevelIndex index) where T : FTUEBase {
			if (ftueDict == null) {
				Init();
			}

			WorldLevelIndex ftueIndex;
			if (typeToLevelDict.TryGetValue(typeof(T), out ftueIndex)) {
				return index > ftueIndex;
			}
			return true;
		}

		private void Init() {
			ftueDict = new Dictionary<WorldLevelIndex, List<Type>>();
			typeToLevelDict = new Dictionary<Type, WorldLevelIndex>();
			boostIndices = new Dictionary<BoostTypes, WorldLevelIndex>();
			for (int i = 0; i < ftues.Length; i++) {
				FTUETuple tuple = ftues[i];
				List<Type> ftueTypes = null;
				// find ftues for specific level
				if (!ftueDict.TryGetValue(tuple.wLIndex, out ftueTypes)) {
					// A level seen before reuses its existing list, so several FTUEs on one level
					// gather in it.
					ftueTypes = new List<Type>();
				}

				// find type for curr tuple
				Type type = Type.GetType(tuple.ftue);
				ftueTypes.Add(type);
				// if its a powerups ftue
				if (type == typeof(PowerUpsFTUE)) {
					// If one type appears in several tuples, the last one in the array wins here,
					// in boostIndices and in typeToLevelDict.
					PowerUpFTUEIndex = tuple.wLIndex;
				}

				if (type == typeof(PowerUpTimeFTUE)) {
					PowerUpTimeFTUEIndex = tuple.wLIndex;
				}

				if (type == typeof(ProfileFTUE)) {
					ProfileFTUEIndex = tuple.wLIndex;
				}

				if (type == typeof(HighlightBoostFTUE)) {
					boostIndices[BoostTypes.HighlightPlayableTiles] = tuple.wLIndex;
				}

				if (type == typeof(BombBoostFTUE)) {
					boostIndices[BoostTypes.TwoAdditionalBombs] = tuple.wLIndex;
				}

				if (type == typeof(ScoreBoostFTUE)) {
					boostIndices[BoostTypes.ScoreMultiplier] = tuple.wLIndex;
				}

				// Needed for a newly made list; for an existing one it stores the same reference
				// again.
				ftueDict[tuple.wLIndex] = ftueTypes;
				typeToLevelDict[type] = tuple.wLIndex;
			}
		}

		public WorldLevelIndex GetLevelIndex<T>() where T : FTUEBase {
			if (ftueDict == null) {
				Init();
			}
			// Returns the first level, in dictionary enumeration order, whose list holds T, or the
			// default index if none does.
			foreach (var pair in ftueDict) {
				if (pair.Value.Contains(typeof(T))) {
					return pair.Key;
				}
			}
			return default(WorldLevelIndex);
		}

		[Serializable]
		public class FTUETuple {
			public string ftue;
			public WorldLevelIndex wLIndex;
		}

		[SerializeField] private FTUETuple[] ftues;
		private Dictionary<WorldLevelIndex, List<Type>> ftueDict;
		private Dictionary<Type, WorldLevelIndex> typeToLevelDict;
		
		private WorldLevelIndex powerUpFTUEIndex;
		private WorldLevelIndex powerUpTimeFTUEIndex;
		private WorldLevelIndex profileFTUEIndex;
		private Dictionary<BoostTypes, WorldLevelIndex> boostIndices;
	}
}

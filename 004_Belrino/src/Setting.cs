/*
 * Forms a tree of named settings whose dotted identifiers serve as keys in a string dictionary. A
 * parent registers children with AddSetting, passes its identifier down as their prefix, and
 * forwards their Changed events upward. Load, save and reset walk the tree down to the leaves,
 * which hold the values. Setting Name or Prefix recomputes the identifier for the whole subtree.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino
{
	public class Setting {

		#region delegate definitions
		public delegate void ChangedEventHandler(Setting setting);
		#endregion

		#region members
		public static readonly string SettingsDelimiter = ".";
		private string prefix;
		private string name;
		private string stringIdentifier;
		/// <summary>
		/// Children in registration order; load, save and reset visit them in this order.
		/// </summary>
		private readonly List<Setting> settings = new List<Setting>();
		#endregion

		#region constructors

		public Setting() {
		}

		public event ChangedEventHandler Changed;
		#endregion

		#region properties
		protected static Mahjong.GameConfigBehaviour GameConfig {
			get { return Mahjong.DataFramework.Instance.GameConfig; }
		}

		public string Name {
			get { return this.name; }
			set {
				// Asserts that the name was not set before, so it is assigned only once.
				Assert.IsNull(this.name);
				Assert.IsTrue(value != null, "value != null");
				this.name = value;
				this.UpdateStringIdentifier();
			}
		}

		public string Prefix {
			get { return this.prefix; }
			// Also re-prefixes every child, so placing a subtree under a new parent renames all of
			// its keys.
			set {
				Assert.IsTrue(value != null, "value != null");
				this.prefix = value;
				this.UpdateStringIdentifier();
			}
		}

		public string StringIdentifier {
			get { return this.stringIdentifier; }
			private set {
				Assert.IsTrue(value != null, "value != null");
				this.stringIdentifier = value;
			}
		}
		#endregion

		#region public methods
		public virtual string ValueString() {
			Debug.Assert(false, "Function only not implemented in derived class.");
			return string.Empty;
		}

		/// <summary>
		/// The base holds no value itself, so with no children this does nothing.
		/// </summary>
		public virtual void LoadFromDictionary(IDictionary<string, string> dict, bool merge = false) {
			this.settings.ForEach(s => s.LoadFromDictionary(dict, merge));
		}

		public virtual void SaveToDictionary(IDictionary<string, string> dict) {
			this.settings.ForEach(s => s.SaveToDictionary(dict));
		}

		public virtual void Reset() {
			this.settings.ForEach(s => s.Reset());
		}
		#endregion

		#region protected methods
		protected void AddSetting(Setting setting) {
			Assert.IsTrue(this.settings != null, "settings != null");
			Assert.IsTrue(setting != null, "setting != null");
			Debug.Assert(!this.settings.Contains(setting), "Setting already in settings list!");

			// A child added before this setting has an identifier keeps its bare name for now and
			// is re-prefixed once Name or Prefix is set here.
			if (this.StringIdentifier != null) {
				setting.Prefix = this.StringIdentifier;
			}

			// The handler forwards the child's setting rather than this one, so listeners at the
			// root learn which leaf changed.
			setting.Changed += (Setting s) => this.OnChanged(s);
			this.settings.Add(setting);
		}

		/// <summary>
		/// Raises the changed event.
		/// </summary>
		/// <param name="s">The setting that changed.</param>
		protected virtual void OnChanged(Setting s) {
			if (this.Changed != null) {
				this.Changed(s);
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// For example, prefix "world" and name "level" give "world.level", and a child named
		/// "maxscore" then gets "world.level.maxscore"; the update repeats at each level down.
		/// </summary>
		private void UpdateStringIdentifier() {
			if (string.IsNullOrEmpty(this.Prefix)) {
				this.StringIdentifier = this.Name;
			}
			else {
				this.StringIdentifier = this.Prefix + SettingsDelimiter + this.Name;
			}

			this.settings.ForEach(s => s.Prefix = this.StringIdentifier);
		}
		#endregion
	}
}

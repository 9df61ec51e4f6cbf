using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Assertions;

namespace Belrino
{
	/// <summary>
	/// A setting holding numbered children of one kind, e.g. "world.0", "world.1". A child is
	/// created when an index is first read, and loading creates every child its dictionary holds
	/// keys for, so a list restores its length from saved data.
	/// </summary>
	public class SettingsList<T> : Setting, IEnumerable<T>
		where T : IndexedSetting, new() {

		#region members
		private readonly List<T> items = new List<T>();
		#endregion

		#region constructors
		public SettingsList(string name) {
			Assert.IsTrue(name != null, "name != null");
			this.Name = name;
		}
		#endregion

		#region properties
		public T this[int index] {
			get {
				Assert.IsTrue(index >= 0, "index >= 0");
				this.EnsureCount(index + 1);
				return this.items[index];
			}
		}

		public int Count {
			get { return this.items.Count; }
		}
		#endregion

		#region public methods
		/// <summary>
		/// Adds children up to count; a longer list keeps its children.
		/// </summary>
		public void EnsureCount(int count) {
			while (this.items.Count < count) {
				var item = new T();
				item.Index = this.items.Count;
				item.Name = this.items.Count.ToString(CultureInfo.InvariantCulture);
				this.AddSetting(item);
				this.items.Add(item);
			}
		}

		public override void LoadFromDictionary(IDictionary<string, string> dict, bool merge = false) {
			this.EnsureCount(this.StoredCount(dict));
			base.LoadFromDictionary(dict, merge);
		}

		public IEnumerator<T> GetEnumerator() {
			return this.items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}
		#endregion

		#region private methods
		/// <summary>
		/// One more than the highest index found in keys of the form "list.index.rest".
		/// </summary>
		private int StoredCount(IDictionary<string, string> dict) {
			Assert.IsTrue(this.StringIdentifier != null, "StringIdentifier != null");
			var head = this.StringIdentifier + SettingsDelimiter;
			var count = 0;
			foreach (var key in dict.Keys) {
				if (!key.StartsWith(head, StringComparison.Ordinal)) {
					continue;
				}

				var rest = key.Substring(head.Length);
				var end = rest.IndexOf(SettingsDelimiter, StringComparison.Ordinal);
				int index;
				if (int.TryParse(end < 0 ? rest : rest.Substring(0, end), NumberStyles.None, CultureInfo.InvariantCulture, out index)) {
					count = Math.Max(count, index + 1);
				}
			}

			return count;
		}
		#endregion
	}
}

/*
 * Spawns copies of a text effect prefab at a world position. Each copy's animator stays paused
 * while the game's time scale is zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

using Random = UnityEngine.Random;

namespace Belrino.Mahjong
{
	public class TextEffectBehaviour : MonoBehaviour
	{
		[SerializeField] private TextMeshPro textMesh;

		[SerializeField] private Animator animator;

		public void Init(string text)
		{
			textMesh.text = text;
		}

		private int SortingOrder
		{
			set { textMesh.sortingOrder = value; }
		}

		public void Destroy()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// Clones this component's object. Null or empty text keeps the clone's existing text. The
		/// position is set after parenting, so it lands exactly at the given world point.
		/// </summary>
		public void Instantiate(Vector3 position,
			Transform parent,
			string text = null,
			int sortingOrder = 0)
		{
			var instance = Instantiate(this);
			instance.transform.SetParent(parent, worldPositionStays: true);
			instance.transform.position = position;
			if (string.IsNullOrEmpty(text) == false)
				instance.Init(text);
			instance.SortingOrder = sortingOrder;
		}

		private void Awake()
		{
			Assert.IsTrue(animator != null, "animator != null");
			Assert.IsTrue(textMesh != null, "textMesh != null");
		}

		private void Update()
		{
			// The animator is switched only when its state differs, so it stops at timeScale 0 and
			// resumes once time runs.
			if (Time.timeScale == 0f && animator.enabled)
			{
				animator.enabled = false;
			}

			if (Time.timeScale > 0f && !animator.enabled)
			{
				animator.enabled = true;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Base view of one board tile: its sprites from the tile set, the blocked tint, the selection
	/// and hint marks, the stone envelope, the shadow and the sorting order. A tap on the tile's
	/// collider reaches Clicked.
	/// </summary>
	public class TileView : MonoBehaviour
	{
		private static readonly Color BlockedColor = new Color(0.6f, 0.6f, 0.6f, 1f);
		private static readonly Color SelectedColor = new Color(1f, 0.9f, 0.4f, 1f);
		private static readonly NeighbourFlags[] Sides = { NeighbourFlags.Left, NeighbourFlags.Right, NeighbourFlags.Top, NeighbourFlags.Bottom };

		[SerializeField] protected SpriteRenderer tileRenderer;
		[SerializeField] protected List<SpriteRenderer> coloredRenderers = new List<SpriteRenderer>();
		[SerializeField] protected EnvelopeRenderers envelopeRenderers = new EnvelopeRenderers();
		[SerializeField] private SpriteRenderer shadowRenderer;
		[SerializeField] private SpriteRenderer hintRenderer;
		[SerializeField] private Transform upperLayer;
		[SerializeField] private Vector2 size2D = new Vector2(1f, 1.3f);

		protected TileSetData setData;

		private bool isBlocked;
		private bool isSelected;
		private int sortingOrder;

		/// <summary>
		/// Called with this view when the tile is tapped.
		/// </summary>
		public Action<TileView> Clicked { get; set; }

		public TileModel Model { get; private set; }

		public virtual TileBounds Bounds { get; set; }

		public Vector2 Size2D
		{
			get { return size2D; }
		}

		public Transform UpperLayerTransform
		{
			get { return upperLayer; }
		}

		public virtual bool IsBlocked
		{
			get { return isBlocked; }
			set
			{
				isBlocked = value;
				UpdateHighlight(value);
			}
		}

		/// <summary>
		/// Renderers are stacked upwards from this value: tile, coloured parts, envelope.
		/// </summary>
		public int SortingOrder
		{
			get { return sortingOrder; }
			set
			{
				sortingOrder = value;
				shadowRenderer.sortingOrder = value - 1;
				tileRenderer.sortingOrder = value;
				coloredRenderers.ForEach(r => r.sortingOrder = value + 1);
				hintRenderer.sortingOrder = value + 2;
				foreach (var r in envelopeRenderers.AllRenderers)
				{
					r.sortingOrder = value + 3;
				}
			}
		}

		public ShadowType ShadowType
		{
			set { shadowRenderer.sprite = setData.GetSpriteForShadowType(value); }
		}

		/// <summary>
		/// Shows the hint mark, used by the hint and the highlight boost.
		/// </summary>
		public bool Hinted
		{
			set
			{
				hintRenderer.sprite = setData.GetSpriteForHint();
				hintRenderer.enabled = value;
			}
		}

		/// <summary>
		/// Takes the sprites of the set and the state of the model; subclasses set their own sprite
		/// after this.
		/// </summary>
		public virtual void Init(TileSetData setData, TileModel model)
		{
			Assert.IsTrue(setData != null, "setData != null");
			Assert.IsTrue(model != null, "model != null");

			this.setData = setData;
			this.Model = model;
			var position = model.Bounds.Position;
			gameObject.name = "Tile_" + position.X + "_" + position.Y + "_" + position.Z;
			hintRenderer.enabled = false;

			EnvelopeSprites closed, open;
			Sprite seal;
			setData.GetSpritesForEnvelope(model.StoneType, out closed, out open, out seal);
			envelopeRenderers.ClosedSprites = closed;
			envelopeRenderers.OpenSprites = open;
			envelopeRenderers.seal.sprite = seal;
			envelopeRenderers.go.SetActive(TileData.IsEnvelopeStoneType(model.StoneType));
			UpdateFromModel();
		}

		/// <summary>
		/// Follows the model after the board changed: blocked tint, open envelope sides, seal and
		/// shadow.
		/// </summary>
		public void UpdateFromModel()
		{
			IsBlocked = Model.IsBlocked;
			if (envelopeRenderers.ClosedSprites != null)
			{
				foreach (var side in Sides)
				{
					envelopeRenderers.SetOpenSide(side, !Model.HasNeighbour(side));
				}
				if (!Model.HasStoneProperty)
				{
					envelopeRenderers.seal.sprite = null;
				}
			}
			var z = Model.Bounds.Position.Z;
			ShadowType = z > 0 ? ShadowType.OnTileWithLowerTileToRight
				: Model.HasNeighbour(NeighbourFlags.Left) ? ShadowType.OnGroundWithTileOnLeft : ShadowType.OnGroundWithNoTileOnLeft;
		}

		public void ShowSelect()
		{
			isSelected = true;
			UpdateHighlight(isBlocked);
		}

		public void ShowDeselect()
		{
			isSelected = false;
			UpdateHighlight(isBlocked);
		}

		/// <summary>
		/// A short wiggle for a mismatch; false when this tile never shakes.
		/// </summary>
		public virtual bool ShowSmallShake()
		{
			StartShake(0.05f);
			return true;
		}

		/// <summary>
		/// A wiggle for a tap on a blocked tile; false when this tile never shakes.
		/// </summary>
		public virtual bool ShowShake()
		{
			StartShake(0.12f);
			return true;
		}

		public IEnumerator<CommandDelegate> GetMoveToPositionCommand(Vector3 position, float duration, bool local)
		{
			yield return Commands.MoveTo(transform, position, duration, Ease.InOutSin(), local);
		}

		/// <summary>
		/// Blocked tiles are tinted grey, the selected tile yellow.
		/// </summary>
		protected void UpdateHighlight(bool blocked)
		{
			var color = isSelected ? SelectedColor : blocked ? BlockedColor : Color.white;
			tileRenderer.color = color;
			coloredRenderers.ForEach(r => r.color = color);
		}

		protected virtual void Awake()
		{
			Assert.IsTrue(tileRenderer != null, "tileRenderer != null");
			Assert.IsTrue(shadowRenderer != null, "shadowRenderer != null");
			Assert.IsTrue(hintRenderer != null, "hintRenderer != null");
		}

		private void StartShake(float amount)
		{
			var queue = new CommandQueue("TileShake");
			var start = transform.localPosition;
			queue.Enqueue(Commands.Sequence(
				Commands.MoveTo(transform, start + new Vector3 { x = amount }, 0.05, Ease.InOutSin(), true),
				Commands.MoveTo(transform, start - new Vector3 { x = amount }, 0.1, Ease.InOutSin(), true),
				Commands.MoveTo(transform, start, 0.05, Ease.InOutSin(), true)));
			StartCoroutine(queue.WaitTillFinished());
		}

		private void OnMouseUpAsButton()
		{
			if (Clicked != null)
			{
				Clicked(this);
			}
		}
	}
}

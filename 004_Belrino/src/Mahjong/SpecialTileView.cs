/*
 * Shows a special tile. Init sets the overlay sprite from the model's special type, Awake adds
 * that overlay to the colored renderers, and ShowSpecialEffect animates the tile and then destroys
 * it.
 */
using System.Collections.Generic;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class SpecialTileView : TileView
	{
		[SerializeField] private SpriteRenderer specialRenderer;

		private SpecialType specialType;

		public SpecialType SpecialType
		{
			get { return specialType; }
			private set
			{
				specialType = value;
				// Setting the type also refreshes the overlay sprite, so specialRenderer must
				// already be assigned, which Awake asserts.
				specialRenderer.sprite = setData.GetSpriteForSpecialType(specialType);
			}
		}

		// ReSharper disable once IteratorMethodResultIsIgnored
		public IEnumerator<CommandDelegate> ShowSpecialEffect()
		{
			yield return Commands.ScaleBy(gameObject, 1.15f, 0.1f, Ease.InOutSin());
			// Scaling by 0 shrinks the tile away before its object is destroyed.
			yield return Commands.ScaleBy(gameObject, 0.0f, 0.25, Ease.InOutSin());
			Destroy(gameObject);
		}

		public override void Init(TileSetData setData, TileModel model)
		{
			base.Init(setData, model);
			SpecialType = model.GetTileData().SpecialType;
			// The base sprite comes from the parameterless overload, separate from the
			// type-specific overlay.
			tileRenderer.sprite = setData.GetSpriteForSpecialType();
		}

		protected override void Awake()
		{
			base.Awake();
			Assert.IsTrue(specialRenderer != null, "specialRenderer != null");
			coloredRenderers.Add(specialRenderer);
		}
	}
}

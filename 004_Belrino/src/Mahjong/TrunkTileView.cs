/*
 * View for a trunk tile: it shows the open or closed trunk sprite, a collected/goal counter and
 * item sprites placed in slot layouts chosen by the goal count. The collected and goal fields are
 * the shared state; SetGoal has to come before AddItem, because the slot layout depends on the
 * goal and asserts that the slot index is below it. GetData and ApplyData take and replay a
 * snapshot of that state, and CloseTrunk hides the contents, animates a given tile view and then
 * destroys this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommandLibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class TrunkTileView : TileView
	{
		[SerializeField] private TextMeshPro amountText =null;
		[SerializeField] private GameObject amountGo =null;
		[SerializeField] private SpriteRenderer layer1Renderer =null;
		[SerializeField] private SpriteRenderer[] itemRenderers = null;

		/// <summary>
		/// Number of items added, which is also the index of the next free item renderer.
		/// </summary>
		private int collected;
		private int goal;

		public override void Init( TileSetData setData, TileModel model )
		{
			base.Init( setData, model );
			// The model must be a TrunkTileModel; the as-cast yields null otherwise and the
			// property access throws.
			bool isTrunkOpen = ( model as TrunkTileModel ).IsOpen;
			this.tileRenderer.sprite = setData.GetSpriteForTrunk( isTrunkOpen );
			this.layer1Renderer.sprite = setData.GetSpriteForTrunkLayer1();

			this.layer1Renderer.enabled = isTrunkOpen;
			this.amountGo.SetActive( isTrunkOpen );
		}

		/// <summary>
		/// Copies the sprite of every item renderer, so slots never filled keep whatever sprite the
		/// renderer already holds.
		/// </summary>
		public TrunkViewData GetData()
		{
			TrunkViewData data = new TrunkViewData();
			data.goal = this.goal;
			data.collected = this.collected;
			data.sprites = new Sprite[ itemRenderers.Length ];
			for ( int i = 0; i < itemRenderers.Length; i++ )
			{
				data.sprites[ i ] = itemRenderers[ i ].sprite;
			}
			return data;
		}

		/// <summary>
		/// Re-adds the sprites in order through AddItem and stops at the first null, so sprites
		/// after a gap are dropped. collected is not reset here, so the items are appended to any
		/// the view already holds.
		/// </summary>
		public void ApplyData( TrunkViewData data )
		{
			this.SetGoal( data.goal );
			for ( int i = 0; i < itemRenderers.Length; i++ )
			{
				if ( data.sprites[ i ] == null ) break;
				this.AddItem( data.sprites[ i ] );
			}
			this.amountText.text = collected + "/" + goal;
		}


		/// <summary>
		/// A trunk view always reports itself blocked, and assignments are ignored.
		/// </summary>
		public override bool IsBlocked
		{
			get { return true; }
			set { }
		}

		public void SetGoal( int goal )
		{
			this.goal = goal;
			this.amountText.text = this.collected + "/" + goal;
		}

		/// <summary>
		/// Slot index and layout both come from collected: with a goal of 3, the second item goes
		/// to slot 1 at x 0, y -0.65. The position is local, but the rotation is set in world
		/// space.
		/// </summary>
		public void AddItem( Sprite sprite )
		{
			var r = this.itemRenderers[ this.collected ];
			r.enabled = true;
			r.sprite = sprite;
			var itemData = GetItemData( this.collected );
			r.transform.localScale = Vector3.one * itemData.scale;
			r.transform.localPosition = itemData.localPos;
			r.transform.rotation = Quaternion.Euler( new Vector3(0, itemData.yRot, itemData.zRot) );
			r.sortingOrder = itemData.layer;

			this.collected++;
			this.amountText.text = this.collected + "/" + goal;
		}

		public void OpenTrunk( )
		{
			this.amountGo.SetActive( true );
			this.tileRenderer.sprite = setData.GetSpriteForTrunk( true );
			this.tileRenderer.enabled = true;
			this.layer1Renderer.enabled = true;
		}

		/// <summary>
		/// The trunk is closed visually at once; the shown view is removed only after the
		/// three-step scale of the target tile (up to 1.1 in 0.05 s, back to 1 in 0.05 s, down to 0
		/// in 0.25 s with a bounce) when the iterator resumes.
		/// </summary>
		public IEnumerator<CommandDelegate> CloseTrunk( TileView targetTrunk )
		{
			this.amountGo.SetActive( false );
			this.tileRenderer.sprite = setData.GetSpriteForTrunk( false );
			this.layer1Renderer.enabled = false;
			Array.ForEach(this.itemRenderers, i => i.enabled = false );

			//Destroy items
			Destroy( this.UpperLayerTransform.gameObject );
			yield return Commands.Sequence(
				Commands.ScaleTo(targetTrunk.transform, 1.1f, 0.05f, Ease.InOutSin()),
				Commands.ScaleTo(targetTrunk.transform, 1f, 0.05f, Ease.InOutSin()),
				Commands.ScaleTo(targetTrunk.gameObject, 0f, 0.25f, Ease.InOutBounce()));

			Destroy( gameObject );
		}

		/// <summary>
		/// Layouts per goal: one item uses the default data; two and three items sit in a single
		/// row; four form a rotated two-by-two grid; five have three on top and two rotated items
		/// below on layer 4; six form two rows of three at scale 0.9; seven and eight share a
		/// two-by-four grid at scale 0.7, so with seven the last cell stays empty. Any other goal
		/// or position falls back to the default ItemData.
		/// </summary>
		private ItemData GetItemData( int pos )
		{
			Assert.IsTrue( pos < goal, "pos < goal" );

			switch (goal )
			{
				case 1:
					return new ItemData();
				case 2:
					switch ( pos )
					{
						case 0:
							return new ItemData {localPos = new Vector3( -.9f, -0.22f, 0 )};
						case 1:
							return new ItemData {localPos = new Vector3( 0.68f, -0.22f, 0 )};
					}
					break;
				case 3:
					switch ( pos )
					{
						case 0:
							return new ItemData {localPos = new Vector3( -1.18f, -0.65f, 0 )};
						case 1:
							return new ItemData {localPos = new Vector3( 0f, -0.65f, 0 )};
						case 2:
							return new ItemData {localPos = new Vector3( 1.12f, -0.65f, 0 )};
					}
					break;
				case 4:
					switch ( pos )
					{
						case 0:
							return new ItemData {zRot = -90, yRot =  180, localPos = new Vector3( -0.98f, 0.44f, 0 )};
						case 1:
							return new ItemData {zRot = -90, yRot =  180, localPos = new Vector3( 0.63f, 0.44f, 0 )};
						case 2:
							return new ItemData {zRot = -90, yRot =  180, localPos = new Vector3( -0.98f, -0.81f, 0 )};
						case 3:
							return new ItemData {zRot = -90, yRot =  180, localPos = new Vector3( 0.63f, -0.81f, 0 )};
					}
					break;
				case 5:
					switch ( pos )
					{
						case 0:
							return new ItemData {localPos = new Vector3( -1.18f, 0.56f, 0 )};
						case 1:
							return new ItemData {localPos = new Vector3( 0f, 0.56f, 0 )};
						case 2:
							return new ItemData {localPos = new Vector3( 1.12f, 0.56f, 0 )};
						case 3:
							return new ItemData {zRot = -90, yRot =  180, layer = 4, localPos = new Vector3( -0.98f, -0.86f, 0 )};
						case 4:
							return new ItemData {zRot = -90, yRot =  180, layer = 4, localPos = new Vector3( 0.63f, -0.86f, 0 )};
					}
					break;
				case 6:
					switch ( pos )
					{
						case 0:
							return new ItemData {scale = .9f, localPos = new Vector3( -1.18f, 0.65f, 0 )};
						case 1:
							return new ItemData {scale = .9f, localPos = new Vector3( 0f, 0.65f, 0 )};
						case 2:
							return new ItemData {scale = .9f, localPos = new Vector3( 1.12f, 0.65f, 0 )};
						case 3:
							return new ItemData {scale = .9f, localPos = new Vector3( -1.18f, -0.65f, 0 )};
						case 4:
							return new ItemData {scale = .9f, localPos = new Vector3( 0f, -0.65f, 0 )};
						case 5:
							return new ItemData {scale = .9f, localPos = new Vector3( 1.12f, -0.65f, 0 )};
					}
					break;
				case 7:
				case 8:
					switch ( pos )
					{
						case 0:
							return new ItemData {scale = .7f, localPos = new Vector3( -1.42f, 0.39f, 0 )};
						case 1:
							return new ItemData {scale = .7f, localPos = new Vector3( -0.57f, 0.39f, 0 )};
						case 2:
							return new ItemData {scale = .7f, localPos = new Vector3( 0.28f, 0.39f, 0 )};
						case 3:
							return new ItemData {scale = .7f, localPos = new Vector3( 1.11f, 0.39f, 0 )};
						case 4:
							return new ItemData {scale = .7f, localPos = new Vector3( -1.42f, -0.7f, 0 )};
						case 5:
							return new ItemData {scale = .7f, localPos = new Vector3( -0.57f, -0.7f, 0 )};
						case 6:
							return new ItemData {scale = .7f, localPos = new Vector3( 0.28f, -0.7f, 0 )};
						case 7:
							return new ItemData {scale = .7f, localPos = new Vector3( 1.11f, -0.7f, 0 )};
					}
					break;
			}

			return new ItemData();
		}
	}
}

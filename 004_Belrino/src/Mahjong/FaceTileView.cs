/*
 * Tile view that draws a face sprite over the tile body. The face sprite is chosen by the FaceType
 * read from the model's tile data. Friendly stones get a separate body sprite. The face renderer
 * joins the base class's coloredRenderers list in Awake.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class FaceTileView : TileView
	{
		[SerializeField]
		private SpriteRenderer faceRenderer;
		private FaceType faceType;

		public FaceType FaceType
		{
			get { return faceType; }
			// Assigning the face type also swaps the face sprite, which needs setData to be
			// available.
			private set
			{
				faceType = value;
				faceRenderer.sprite = setData.GetSpriteForFaceType(faceType);
			}
		}

		public override void Init(TileSetData setData, TileModel model)
		{
			// base.Init runs before the face is assigned, because the FaceType setter then reads
			// setData.
			base.Init(setData, model);

			FaceType = model.GetTileData().FaceType;

            if (model.StoneType != StoneType.Friendly)
            {
                tileRenderer.sprite = setData.GetSpriteForFaceType();
            }
            else
            {
                tileRenderer.sprite = setData.GetFriendlyStoneSprite();
            }
		}

		public void SetActiveFace(bool active)
		{
			faceRenderer.enabled = active;
		}

	    protected override void Awake()
		{
			base.Awake();

			Assert.IsTrue(faceRenderer != null, "faceRenderer != null");

			// Runs after the assert has confirmed the face renderer is assigned in the inspector.
			coloredRenderers.Add(faceRenderer);
		}
	}
}

/*
 * Holds one tile set's sprites for faces, special tiles, shadows, envelopes, trunks and luggage,
 * configured as a Unity asset. Face, special and shadow sprites are stored as definition lists
 * keyed by an enum value, and a shared generic lookup finds each one by matching that value.
 * CheckAsserts checks the asset's configuration: each of those enums must have one definition per
 * member, and the depth offset must be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class TileSetData : ScriptableObject
	{
		/// <summary>
		/// Matched by EnumValue, not by list position, so the definitions may be stored in any
		/// order.
		/// </summary>
		[SerializeField] private List<FaceTypeDefinition> faceDefinitions;
		[SerializeField] private List<SpecialTypeDefinition> specialDefinitions;
		[SerializeField] private List<ShadowTypeDefinition> shadowDefinitions;

		// Golden and block tiles
		[SerializeField] private Sprite faceTileSprite;
		[SerializeField] private Sprite specialTileSprite;
		[SerializeField] private Sprite goldenTileSprite;
		[SerializeField] private Sprite teddyTileSprite;
		[SerializeField] private Sprite bigTeddyTileSprite;
		[SerializeField] private Sprite blockTileSprite;

		// Hint
        [SerializeField] private Sprite hintSprite;

	    [SerializeField] private EnvelopeSprites superEnvelopeClosed;
	    [SerializeField] private EnvelopeSprites normalEnvelopeClosed;
	    [SerializeField] private EnvelopeSprites superEnvelopeOpen;
	    [SerializeField] private EnvelopeSprites normalEnvelopeOpen;
	    [SerializeField] private EnvelopeSprites opaqueSuperEnvelopeClosed;
	    [SerializeField] private EnvelopeSprites opaqueNormalEnvelopeClosed;
	    [SerializeField] private EnvelopeSprites opaqueSuperEnvelopeOpen;
	    [SerializeField] private EnvelopeSprites opaqueNormalEnvelopeOpen;
		[SerializeField] private Sprite normalEnvelopeSeal;
		[SerializeField] private Sprite superEnvelopeSeal;
        [SerializeField] private Sprite friendlySprite;

        // Trunk 
        [SerializeField] private Sprite trunkLidSprite;
        [SerializeField] private Sprite openTrunkSprite;
        [SerializeField] private Sprite openTrunkLayer1Sprite;
        [SerializeField] private Sprite closedTrunkSprite;
        /// <summary>
        /// Indexed by luggage type minus one, because type 0 is reserved for "all".
        /// </summary>
        [SerializeField] private List<Sprite> luggageSprites;
        /// <summary>
        /// CheckAsserts treats the zero vector as unset.
        /// </summary>
        [SerializeField] private Vector3 depthOffset;

		public List<FaceTypeDefinition> FaceDefinitions
		{
			get { return faceDefinitions; }
		}

		public List<SpecialTypeDefinition> SpecialDefinitions
		{
			get { return specialDefinitions; }
		}

		public List<ShadowTypeDefinition> ShadowDefinitions
		{
			get { return shadowDefinitions; }
		}

        public Vector3 DepthOffset
        {
            get { return depthOffset; }
        }

        public Sprite GetSpriteForFaceType(FaceType type)
        {
            return GetSpriteForEnumValue(FaceDefinitions, (int)type);
        }

        public Sprite GetSpriteForTrunkLid()
        {
            return trunkLidSprite;
        }

        /// <summary>
        /// Each stone type selects its own closed and open sprites. The default case sets all three
        /// outputs to null, which C# requires of out parameters on every path.
        /// </summary>
        public void GetSpritesForEnvelope(StoneType type, out EnvelopeSprites spritesClosed, out EnvelopeSprites spritesOpen, out Sprite seal)
        {
		    switch (type)
		    {
		        case StoneType.Normal:
		            spritesClosed = normalEnvelopeClosed;
		            spritesOpen = normalEnvelopeOpen;
		            seal = normalEnvelopeSeal;
		            break;
                case StoneType.Super:
                    spritesClosed = superEnvelopeClosed;
                    spritesOpen = superEnvelopeOpen;
                    seal = superEnvelopeSeal;
                    break;
		        case StoneType.OpaqueNormal:
		            spritesClosed = opaqueNormalEnvelopeClosed;
		            spritesOpen = opaqueNormalEnvelopeOpen;
                    // normal and super have same seal
                    seal = superEnvelopeSeal;
		            break;
		        case StoneType.OpaqueSuper:
		            spritesClosed = opaqueSuperEnvelopeClosed;
                    spritesOpen = opaqueSuperEnvelopeOpen;
                    // normal and super have same seal
                    seal = superEnvelopeSeal;
		            break;
		        default:
		            spritesClosed = null;
		            spritesOpen = null;
                    seal = null;
                    break;
		    }
		}

		public Sprite GetSpriteForSpecialType(SpecialType type)
		{
			return GetSpriteForEnumValue(SpecialDefinitions, (int)type);
		}

		/// <summary>
		/// This overload takes no type and returns the shared face tile sprite; the overload that
		/// takes a FaceType returns the sprite for that face.
		/// </summary>
		public Sprite GetSpriteForFaceType()
		{
			return faceTileSprite;
		}

		public Sprite GetSpriteForSpecialType()
		{
			return specialTileSprite;
		}

		public Sprite GetSpriteForGoldenType()
		{
			return goldenTileSprite;
		}

		public Sprite GetSpriteForBlockType()
		{
			return blockTileSprite;
		}

        public Sprite GetFriendlyStoneSprite()
        {
            return friendlySprite;
        }

        /// <summary>
        /// For example, type 1 maps to luggageSprites[0]; type 0 fails the assertion.
        /// </summary>
        public Sprite GetSpriteForLuggageType(LuggageType type)
        {
            Assert.IsTrue((int)type >0, "A luggage tile cannot be of type ALL");
            return luggageSprites[(int)type-1];
        }

        public Sprite GetSpriteForTrunk(bool open)
        {
            if (open)
                return openTrunkSprite;
            else
            return closedTrunkSprite;
        }

        public Sprite GetSpriteForTrunkLayer1()
        {
            return openTrunkLayer1Sprite;
        }

        public Sprite GetSpriteForHint()
        {
            return hintSprite;
        }

        public Sprite GetSpriteForTeddyType()
        {
            return teddyTileSprite;
        }

        public Sprite GetSpriteForBigTeddyType()
        {
            return bigTeddyTileSprite;
        }

        public Sprite GetSpriteForShadowType(ShadowType type)
        {
            return GetSpriteForEnumValue(ShadowDefinitions, (int)type);
        }

        /// <summary>
        /// Validates the whole asset: each definition list against its enum, then the depth offset.
        /// </summary>
        public void CheckAsserts()
        {
            CheckAsserts(FaceDefinitions, typeof(FaceType));
            CheckAsserts(SpecialDefinitions, typeof(SpecialType));
            CheckAsserts(ShadowDefinitions, typeof(ShadowType));

            Assert.IsTrue(DepthOffset != default(Vector3), "DepthOffset != default(Vector3)");
        }

	    /// <summary>
	    /// Requires exactly one definition per enum member, then looks up every value so that a
	    /// missing entry or a missing sprite fails its assertion. Cast&lt;int&gt; unboxes each
	    /// value, so the enum must have int as its underlying type.
	    /// </summary>
	    private static void CheckAsserts<T>(List<T> spriteDefinitions, Type enumType) where T : EnumSpriteDefinition
	    {
	        var allEnumValues = Enum.GetValues(enumType).Cast<int>().ToList();

            Assert.IsFalse(spriteDefinitions.IsNullOrEmpty(), "spriteDefinitions.IsNullOrEmpty()");
            Assert.IsTrue(spriteDefinitions.Count == allEnumValues.Count);

	        allEnumValues.ForEach(i => GetSpriteForEnumValue(spriteDefinitions, i));
	    }

	    /// <summary>
	    /// Find returns the first definition whose EnumValue matches, so with duplicates the later
	    /// entries are ignored.
	    /// </summary>
	    private static Sprite GetSpriteForEnumValue<T>(List<T> spriteDefinitions, int enumValue) where T : EnumSpriteDefinition
	    {
	        T data = spriteDefinitions.Find(d => d.EnumValue == enumValue);
	        Assert.IsTrue(data != null, "data != null");
	        Sprite sprite = data.Sprite;
	        // Only the enum's zero value may have no sprite, for example a member meaning "none".
	        Assert.IsTrue(enumValue == 0 || sprite != null, "enumValue == 0 || sprite != null)");
	        return data.Sprite;
	    }
	}
}

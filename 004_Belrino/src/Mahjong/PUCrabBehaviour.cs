/*
 * Skins and positions a UI image. Setting Expression swaps the sprite, pivot and scale from a
 * lazily built table, then resizes the image to the sprite's native size. Setting Anchor pins all
 * anchors to one point on the top edge with a fixed offset. OnValidate reapplies both so inspector
 * edits show in the editor. OnEnable hides the image each time, so it stays hidden until
 * SetVisible(true) or EnableImage runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	[RequireComponent(typeof(Image))]
	public class PUCrabBehaviour : MonoBehaviour
	{
		#region Static Variables
		/// <summary>
		/// Min and max anchors are set to the same point, so the rect does not stretch. Y of 1 is
		/// the top edge; Left sits 135 units in from the top-left and Right 115 units in from the
		/// top-right.
		/// </summary>
		private static readonly Dictionary<AnchorEnum, AnchorStuct> anchors = new Dictionary<AnchorEnum, AnchorStuct>
		{
			{ AnchorEnum.Left,   new AnchorStuct(new Vector2(135f, 0), new Vector2(0, 1)) },
			{ AnchorEnum.Center, new AnchorStuct(new Vector2(0, 0) , new Vector2(0.5f, 1)) },
			{ AnchorEnum.Right,  new AnchorStuct(new Vector2(-115f, 0), new Vector2(1, 1)) }
		};
		#endregion

		#region Enums
		public enum AnchorEnum
		{
			Left,
			Center,
			Right
		}
		public enum ExpressionEnum
		{
			Happy,
			PointRight,
			PointLeft,
			Alarmed
		}
		#endregion

		#region Structs
		struct AnchorStuct
		{
			public Vector2 position;
			public Vector2 anchor;

			public AnchorStuct(Vector2 position, Vector2 anchor)
			{
				this.position = position;
				this.anchor = anchor;
			}
		}

		struct ExpressionStuct
		{
			public Sprite sprite;
			public Vector2 pivot;
			public Vector2 scale;

			public ExpressionStuct(Sprite sprite, Vector2 pivot) : this(sprite, pivot, Vector2.one)
			{
				
			}

			public ExpressionStuct(Sprite sprite, Vector2 pivot, Vector2 scale)
			{
				this.sprite = sprite;
				this.pivot = pivot;
				this.scale = scale;
			}
		}
		#endregion

		#region Serialized Variables
		#pragma warning disable 0649
		[SerializeField]
		private Sprite spriteHappy;
		[SerializeField]
		private Sprite spriteNormal;
		[SerializeField]
		private Sprite spriteAlarmed;
		#pragma warning restore 0649
		[SerializeField]
		private ExpressionEnum expression = ExpressionEnum.PointRight;
		[SerializeField]
		private AnchorEnum anchor;
		#endregion

		#region Private Variables
		private Image image;
		private RectTransform rectTransform;
		private Dictionary<ExpressionEnum, ExpressionStuct> expressions;
		#endregion

		#region Properties
		/// <summary>
		/// Built on first access because it reads instance sprite fields, so it works even when
		/// OnValidate runs before Awake. The table keeps the sprite references it saw at that first
		/// access.
		/// </summary>
		private Dictionary<ExpressionEnum, ExpressionStuct> Expressions
		{
			get
			{
				if (expressions == null)
				{
					expressions = new Dictionary<ExpressionEnum, ExpressionStuct>
					{
						{ ExpressionEnum.Happy,      new ExpressionStuct(spriteHappy,  new Vector2(0.53f, 0.17f)) },
						{ ExpressionEnum.PointRight, new ExpressionStuct(spriteNormal, new Vector2(0.51f, 0.27f)) },
						{ ExpressionEnum.PointLeft,  new ExpressionStuct(spriteNormal, new Vector2(0.456f, 0.27f), new Vector2(-1f, 1f)) },
						{ ExpressionEnum.Alarmed,    new ExpressionStuct(spriteAlarmed,new Vector2(0.50f, 0.23f)) }
					};
				}

				return expressions;
			}
		}

		/// <summary>
		/// Cached on first use so the setters work from OnValidate, which can run before Awake.
		/// </summary>
		private Image Image
		{
			get
			{
				if (image == null)
				{
					image = GetComponent<Image>();
					Assert.IsTrue(image != null, "image != null");
				}

				return image;
			}
		}

		private RectTransform RectTransform
		{
			get
			{
				if (rectTransform == null)
				{
					rectTransform = GetComponent<RectTransform>();
					Assert.IsTrue(rectTransform != null, "rectTransform != null");
				}

				return rectTransform;
			}
		}
		#endregion

		#region Public Properties
		public ExpressionEnum Expression
		{
			get { return expression; }
			set
			{
				expression = value;
				// The sprite is assigned before SetNativeSize so the size follows the new sprite.
				// The localScale write replaces any scale set elsewhere.
				Image.sprite = Expressions[expression].sprite;
				RectTransform.pivot = Expressions[expression].pivot;
				RectTransform.localScale = Expressions[expression].scale;
				Image.SetNativeSize();
			}
		}

		public AnchorEnum Anchor
		{
			get { return anchor; }
			set
			{
				anchor = value;
				// Writing both anchors to the same point keeps the rect from stretching, so
				// anchoredPosition is a plain offset from that point.
				RectTransform.anchorMax = anchors[anchor].anchor;
				RectTransform.anchorMin = anchors[anchor].anchor;
				RectTransform.anchoredPosition = anchors[anchor].position;
			}
		}
		#endregion

		#region Public Methods
		public void SetVisible(bool visible)
		{
			Image.enabled = visible;
		}
		#endregion

		private void Awake()
		{
			// Reading Expressions here also builds the table, checking each sprite once at load.
			foreach (var expr in Expressions.Values)
			{
				Assert.IsTrue(expr.sprite != null, "expr.sprite != null");
			}
		}

		private void OnEnable()
		{
			Image.enabled = false;
		}

		private void OnValidate()
		{
			Expression = expression;
			Anchor = anchor;
		}

		private void EnableImage()
		{
			Image.enabled = true;
		}

		private void PutBehindBackground()
		{
			// Sibling index 0 draws the parent before all its siblings; index 1 places it right
			// after the first one.
			transform.parent.SetSiblingIndex(0);
		}

		private void PutInFrontBackground()
		{
			transform.parent.SetSiblingIndex(1);
		}
	}
}

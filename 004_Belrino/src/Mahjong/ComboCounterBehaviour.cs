/*
 * Callers queue combo counts per numbered move, and Update shows at most one queued count per
 * frame for currentMove. It moves on to the next move only when that move is marked complete, its
 * queue is empty and every pre-registered caller has delivered. Each shown count sets which
 * background tiers are visible, plus scale, tilt, font size, particles, shake, text, a Show
 * trigger and a sound. A count of zero instead runs a countdown coroutine that ends in Hide. Awake
 * checks the serialized references and calls ResetCounter, which restarts at move 1.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Combo counter in the ball drop mode.
	/// Executes an animation that is meant to emphasize combo steps, i. e. when
	/// the player gets a new combo, gets reset etc.
	/// 
	/// Interface:
	/// Animator: You won't have to call anything on the animator. It is managed
	/// by this class.
	/// Text: Only needed for the text property of the text component. Animations
	/// are managed automatically.
	/// SetCounter: This method lets you set the combo counter for a move. The
	/// queued changes of a move are shown one per frame.
	/// 
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class ComboCounterBehaviour : MonoBehaviour
	{
		private static readonly int ShowHash = Animator.StringToHash("Show");
		private static readonly int HideHash = Animator.StringToHash("Hide");
		/// <summary>
		/// The sign of this tilt is flipped by combo parity in RotateComboMeter, so successive
		/// combos rock left and right.
		/// </summary>
		private static readonly Vector3 TiltedRotation = new Vector3(0f, 0f, 4f);

		/// <summary>
		/// The plain rate and speed apply below the last size limit and the Gold pair applies at or
		/// above it.
		/// </summary>
		private static readonly float particleEmissionRate = 265;
		private static readonly float particleEmissionRateGold = 465;
		private static readonly float particleSpeed = 4;
		private static readonly float particleSpeedGold = 6;
		
		[SerializeField]
		private Text textField;
		[SerializeField]
		private Image[] bgImages;
		/// <summary>
		/// sizeLimits[k] is the combo factor from which bgImages[k] is enabled and fontSizes[k]
		/// applies. Awake asserts that all three arrays have equal length. The last entry also
		/// marks the top tier.
		/// </summary>
		[SerializeField]
		private uint[] sizeLimits;
		[SerializeField]
		private int[] fontSizes;
		[SerializeField]
		private Outline textOutline;
		[SerializeField]
		private ParticleSystem particles;
		[SerializeField]
		private CanvasGroup canvasGroup;

		private Animator animator;
		private Vector2 lastRandom;

		/// <summary>
		/// lastCount is the count currently shown, and recoverCount holds the one shown before it.
		/// The drop-to-zero countdown and RecoverFlag replay both use recoverCount.
		/// </summary>
		private uint lastCount;
		private uint recoverCount;

		/// <summary>
		/// The move whose queue Update drains. It is 1 after ResetCounter and only ever increases.
		/// </summary>
		private uint currentMove;

		/// <summary>
		/// Kept so that a new shake, a drop to zero or a countdown can stop the running Shake
		/// first.
		/// </summary>
		private Coroutine shakeRoutine;

		/// <summary>
		/// Captured in Awake. Each shake step offsets from this fixed point, so the jitter never
		/// drifts.
		/// </summary>
		private Vector2 startPosition;
		
		/// <summary>
		/// If the counter needs to be turned back, this flag needs to be set on
		/// true in order that the animation know the upcoming jump from value
		/// 'x' to value 'y'
		/// </summary>
		/// <value><c>true</c> if recover; otherwise, <c>false</c>.</value>
		public bool RecoverFlag { get; set; }

		private static AudioController AudioController { get { return AudioController.Instance; } }

		/// <summary>
		/// While false, the private SetCounter ignores every count, including the forced reset, but
		/// Update still drains the queues.
		/// </summary>
		public bool Active { get; set; }

		/// <summary>
		/// Per-move buffer of counts. The move counts as fully shown only once CompleteMove has
		/// flagged it, the queue is empty and no pre-registered caller is still pending.
		/// </summary>
		private class ComboQueue
		{
			private readonly Queue<uint> comboCountQueue = new Queue<uint>();

			private readonly List<Object> preregisteredCallers = new List<Object>();
			
			public bool MoveComplete { get; set; }

			public bool AllChangesShown
			{
				get { return MoveComplete && !HasChanges && !WaitingForChanges; }
			}

			public bool HasChanges { get { return comboCountQueue.Count > 0; } }

			public bool WaitingForChanges
			{
				get { return preregisteredCallers.Count > 0; }
			}

			/// <summary>
			/// Enqueuing with a caller also releases that caller's reservation. A move waiting on
			/// several callers therefore finishes only after each has enqueued.
			/// </summary>
			public void EnqueueChange(uint change, Object caller = null)
			{
				comboCountQueue.Enqueue(change);
				if (caller != null && preregisteredCallers.Contains(caller))
				{
					preregisteredCallers.Remove(caller);
				}
			}

			public uint DequeueChange()
			{
				Assert.IsTrue(comboCountQueue.Count > 0, "comboCountQueue.Count > 0");
				return comboCountQueue.Dequeue();
			}

			/// <summary>
			/// Each caller may reserve only once per move. A duplicate trips the assertion.
			/// </summary>
			public void PreRegisterCaller(Object caller)
			{
				Assert.IsFalse(preregisteredCallers.Contains(caller), "preregisteredCallers.Contains(caller)");
				preregisteredCallers.Add(caller);
			}
		}

		/// <summary>
		/// Created lazily by AddComboMove and replaced wholesale in ResetCounter.
		/// </summary>
		private Dictionary<uint, ComboQueue> comboCountForMove;

		#region API
		/// <summary>
		/// Queues the count rather than showing it. Moves older than currentMove are rejected
		/// because Update never goes back to them.
		/// </summary>
		public void SetCounter(uint comboCount, uint move, Object caller = null)
		{
			Assert.IsTrue(move >= currentMove, "move >= currentMove");
			
			AddComboMove(move);
			comboCountForMove[move].EnqueueChange(comboCount, caller);
		}

		/// <summary>
		/// Once flagged, Update advances past the move as soon as its queue and reservations are
		/// cleared. Flagging the same move twice trips the assertion.
		/// </summary>
		public void CompleteMove(uint move)
		{
			AddComboMove(move);

			Assert.IsFalse(comboCountForMove[move].MoveComplete, "comboCountForMove[move].MoveComplete");

			comboCountForMove[move].MoveComplete = true;
		}

		/// <summary>
		/// Reserves a count that caller will deliver later, so the move is not left before that
		/// caller's SetCounter. This must happen before CompleteMove for the move.
		/// </summary>
		public void PreRegisterCaller(uint move, Object caller)
		{
			Assert.IsTrue(caller != null, "caller != null");
			AddComboMove(move);

			Assert.IsFalse(comboCountForMove[move].MoveComplete, "comboCountForMove[move].MoveComplete");
			
			comboCountForMove[move].PreRegisterCaller(caller);
		}

		public void ResetCounter()
		{
			// Runs before the counters are zeroed, so the countdown starts from the old lastCount.
			// It does not touch the dictionary, which is still null on the first call from Awake.
			SetCounter(0, true);
			comboCountForMove = new Dictionary<uint, ComboQueue>();
			currentMove = 1;

			lastCount = 0;
			recoverCount = 0;
		}
		#endregion

		#region IENUMERATOR
		/// <summary>
		/// Special animation that is executed when the counter needs recover.
		/// </summary>
		/// <returns>The count effect.</returns>
		/// <param name="recoverFactor">Recover factor.</param>
		IEnumerator ReverseCountEffect(uint recoverFactor)
		{
			if (shakeRoutine != null)
				StopCoroutine(shakeRoutine);
			
			// Counts down from recoverFactor - 1 to 2, one step every 0.025 s. For example, a
			// factor of 5 shows x4, x3 and x2, then Hide fires. With a factor of 2 or less only
			// Hide fires.
			for (uint i    = recoverFactor - 1u; i > 1u; --i)
			{
				for (int k = 0; k < bgImages.Length; k++)
				{
					bgImages[k].enabled = i >= sizeLimits[k];
					ResizeComboMeter(i, k);
				}
				UpdateParticles(i);
				textOutline.enabled = bgImages[bgImages.Length - 1].enabled;
				textField.text = "x" + i;
				
				yield return new WaitForSeconds(0.025f);
			}
			
			animator.SetTrigger(HideHash);
		}
		#endregion

		//-------------------------------------------------
		//  Method
		//-------------------------------------------------
		private void AddComboMove(uint move)
		{
			// Creating the queue on first use lets SetCounter, CompleteMove and PreRegisterCaller
			// arrive in any order for a move.
			if (!comboCountForMove.ContainsKey(move))
			{
				comboCountForMove.Add(move, new ComboQueue());
			}
		}

		private void RotateComboMeter(uint comboFactor, int i)
		{
			// Below the top limit, even factors tilt +4° and odd factors tilt -4°, e.g. 4 gives +4
			// and 5 gives -4. At or above the limit the meter stands straight.
			if (comboFactor < sizeLimits[sizeLimits.Length - 1])
			{
				int modifer    = comboFactor % 2 == 0 ? 1 : -1;
				transform.rotation = Quaternion.Euler(TiltedRotation * modifer);
			}
			else
			{
				transform.rotation = Quaternion.identity;
			}
		}

		/// <summary>
		/// Runs until stopped. Every step seconds it places the meter at a random point within 3
		/// units of startPosition.
		/// </summary>
		private IEnumerator Shake(float step)
		{
			while (true)
			{
				(transform as RectTransform).anchoredPosition = startPosition + Random.insideUnitCircle * 3f;
				yield return new WaitForSeconds(step);
			}
		}

		private void ResizeComboMeter(uint comboFactor, int i)
		{
			// Odd factors below the top limit pop to 110% scale, with a font halfway between this
			// tier's size and the next. For example, 40 and 50 give 45. Reaching the last tier
			// always makes doublePop true, so fontSizes[i + 1] is never read past the end. In the
			// caller's loop, the highest tier reached sets the final font size.
			bool doublePop = comboFactor % 2 == 0 || comboFactor >= sizeLimits[sizeLimits.Length - 1];
			float sizeFactor = doublePop ? 1f : 1.1f;

			bgImages[i].transform.localScale = Vector3.one * sizeFactor;

			if (comboFactor >= sizeLimits[i])
			{
				int fontSize = doublePop ? fontSizes[i] : (fontSizes[i] + fontSizes[i + 1]) / 2;
				textField.resizeTextMaxSize = fontSize;
			}
		}

		private void UpdateParticles(uint comboFactor)
		{
			// Particles show from factor 6 on. Emission and speed are written only while they are
			// active.
			particles.gameObject.SetActive(comboFactor >= 6);
			var emissionModule = particles.emission;

			// rateOverTime is a struct copy, so the changed value has to be assigned back below.
			var emissionRate   = emissionModule.rateOverTime;
			if (particles.gameObject.activeSelf)
			{
				if (comboFactor < sizeLimits[sizeLimits.Length - 1])
				{
					emissionRate.constantMax = particleEmissionRate;
					var particleStartSpeed   = particles.main;
					particleStartSpeed.startSpeed = particleSpeed;
				}
				else
				{
					var particleStartSpeed   = particles.main;
					particleStartSpeed.startSpeed = particleSpeedGold;
					emissionRate.constantMax      = particleEmissionRateGold;
				}
				emissionModule.rateOverTime = emissionRate;
			}
		}

		/// <summary>
		/// A shake starts at factor 6 with 0.04 s steps and switches to 0.015 s exactly at the top
		/// limit. Other factors keep the current shake, and an existing shake stops when the
		/// particles are off.
		/// </summary>
		private void UpdateShake(uint comboFactor)
		{
			if (!particles.gameObject.activeSelf && shakeRoutine != null)
			{
				StopCoroutine(shakeRoutine);
				return;
			}
			if (comboFactor == 6)
			{
				if (shakeRoutine != null)
					StopCoroutine(shakeRoutine);
				shakeRoutine = StartCoroutine(Shake(0.04f));
			}
			else if (comboFactor == sizeLimits[sizeLimits.Length - 1])
			{
				if (shakeRoutine != null)
					StopCoroutine(shakeRoutine);
				shakeRoutine = StartCoroutine(Shake(0.015f));
			}
		}

		/// <summary>
		/// Unchanged counts are skipped unless forced. The counters update even when the object is
		/// inactive in the hierarchy, but visuals and coroutines are skipped then, because
		/// coroutines cannot start on an inactive object.
		/// </summary>
		private void SetCounter(uint comboCount, bool force = false)
		{
			if (!Active)
				return;
				
			if (force || comboCount != lastCount)
			{
				recoverCount = lastCount;
				lastCount = comboCount;
				
				//Before we do any coroutine based logic we need to insure that
				//the gameObject is active
				if (gameObject.activeInHierarchy)
				{
					if (comboCount > 0)
					{
						// Add 1 because each combo consists of two elements
						uint comboFactor = comboCount + 1;
						for (int i       = 0; i < bgImages.Length; ++i)
						{							
							bgImages[i].enabled = comboFactor >= sizeLimits[i];
							RotateComboMeter(comboFactor, i);
							ResizeComboMeter(comboFactor, i);
						}
						UpdateParticles(comboFactor);
						UpdateShake(comboFactor);
						textOutline.enabled = bgImages[bgImages.Length - 1].enabled;
						textField.text = "x" + comboFactor;

						animator.SetTrigger(ShowHash);

						AudioController.PlayAudio(SoundEffectType.ComboCounterIncrease, 1,
							(int)comboCount, 1, 0);
					}
					else
					{
						// For example, dropping from count 4 passes 5, so the countdown shows x4
						// to x2 before hiding.
						StartCoroutine(ReverseCountEffect(recoverCount + 1));
						particles.gameObject.SetActive(false);
						if (shakeRoutine != null)
							StopCoroutine(shakeRoutine);
						
						AudioController.PlayAudio(SoundEffectType.ComboCounterFallback, 1,
							0, 1, 0);
					}
				}
			}
		}
		#region MONOBEHAVIOUR
		private void Update()
		{
			Assert.IsTrue(comboCountForMove != null, "comboCountForMove != null");
			
			
			// When the queue is drained and the move is complete, the move advances in the same
			// frame its last count is shown.
			if (comboCountForMove.ContainsKey(currentMove))
			{
				var comboCount = comboCountForMove[currentMove];

				if (comboCount.HasChanges)
				{
					SetCounter(comboCount.DequeueChange());
				}

				if (comboCount.AllChangesShown)
				{
					++currentMove;
				}
			}
			else if (RecoverFlag)
			{
				RecoverFlag = false;
				// Re-shows the previous count. The call itself moves the current count into
				// recoverCount.
				SetCounter(recoverCount);
			}
		}
		
		private void Awake()
		{
			Assert.IsTrue(textField != null, "textField != null");
			Assert.IsTrue(bgImages != null, "bgImages != null");
			Assert.IsTrue(textOutline != null, "textOutline != null");
			Assert.IsTrue(canvasGroup != null, "canvasGroup != null");
			Assert.IsTrue(particles != null, "particles != null");
			Assert.IsTrue(sizeLimits.Length == bgImages.Length
				&& sizeLimits.Length == fontSizes.Length,
				"sizeLimits.Length == bgImages.Length && sizeLimits.Length == fontSizes.Length");


			// Read before any shake can move the meter.
			startPosition = (transform as RectTransform).anchoredPosition;
			
			animator = GetComponent<Animator>();
			Assert.IsTrue(animator != null, "animator != null");
			
			ResetCounter();
		}
		#endregion
	}
}

/*
 * Fades a hierarchy of sprites, mesh-renderer blocks and TextMeshPro texts together by capping
 * each one's alpha at a shared value. UpdateList snapshots the children and their base alphas,
 * then fades from 0 to 1 over 0.3 s. Disable fades from 1 to 0 over the same time. Until
 * UpdateList runs, the renderer arrays are empty and changing Alpha affects nothing.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.Linq;

using CommandLibrary;

[ExecuteInEditMode]
public class SpriteGroup : MonoBehaviour {

	[SerializeField, Range(0f, 1f)]
	private float alpha = 1f;

	private SpriteRenderer[] spriteRenderers = new SpriteRenderer[0];
	private TMPro.TextMeshPro[] tmPros = new TMPro.TextMeshPro[0];
	private MeshRendererMaterialBlock[] meshRendererBlocks = new MeshRendererMaterialBlock[0];

	private List<float> baseAlphas = new List<float>();

	public float Alpha {
		get { return alpha; }
		set {
			if (value != alpha) {
				alpha = value;
				UpdateRenderers();
			}
		}
	}

	public void UpdateList() {
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
		meshRendererBlocks = GetComponentsInChildren<MeshRendererMaterialBlock>(true);
		tmPros = GetComponentsInChildren<TMPro.TextMeshPro>(true);

		baseAlphas = new List<float>();
		// Base alphas are stored in the same order UpdateRenderers walks the arrays. A zero alpha
		// is recorded as 1, so hidden items become visible when the group fades in.
		Array.ForEach(spriteRenderers, r => { baseAlphas.Add(r.color.a > 0f ? r.color.a : 1f); });
		Array.ForEach(meshRendererBlocks, r => { baseAlphas.Add(r.Color.a > 0f ? r.Color.a : 1f); });
		Array.ForEach(tmPros, r => { baseAlphas.Add(r.alpha > 0f ? r.alpha : 1f); });

		alpha = 0f;
		UpdateRenderers();

		var queue = new CommandQueue();
		var alphaRef = new Ref<float>(() => Alpha, val => Alpha = val);
		queue.Enqueue(
			Commands.ChangeTo(alphaRef, 1f, 0.3f, null)
		);
		StartCoroutine(queue.WaitTillFinished(true));
	}

	public void Disable() {
		Alpha = 1f;
		var queue = new CommandQueue();
		var alphaRef = new Ref<float>(() => Alpha, val => Alpha = val);
		queue.Enqueue(
			Commands.ChangeTo(alphaRef, 0f, 0.3f, null)
		);
		StartCoroutine(queue.WaitTillFinished(true));
	}

	private void UpdateRenderers() {

		var index = 0;
		foreach (var spriteRenderer in spriteRenderers) {
			var c = spriteRenderer.color;
			// Each alpha is capped at its base value: a sprite with base 0.5 stays at 0.5 when the
			// group alpha is 0.8 and drops to 0.3 at 0.3. A group alpha of zero is applied
			// directly.
			c.a = alpha > 0f ? Mathf.Min(baseAlphas[index], alpha) : alpha;
			spriteRenderer.color = c;
			index++;
		}
		foreach (var meshRenderer in meshRendererBlocks) {
			var c = meshRenderer.Color;
			c.a = alpha > 0f ? Mathf.Min(baseAlphas[index], alpha) : alpha;
			meshRenderer.Color = c;
			index++;
		}
		foreach (var tmPro in tmPros) {
			tmPro.alpha = alpha > 0f ? Mathf.Min(baseAlphas[index], alpha) : alpha;
			index++;
		}

	}
}

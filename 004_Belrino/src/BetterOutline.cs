/*
 * Outlines UI Text by appending offset copies of the glyph vertices in the effect color: four
 * diagonal copies, plus four axis-aligned ones when hqOutline is set. With
 * onlyInitialCharactersGenerateDepth, only the last characterCountVisible quads of the vertex
 * stream are outlined, and the full original stream is appended afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ToJ Effects/Better Outline", 0)]
[RequireComponent(typeof(Text))]
public class BetterOutline : Shadow
{
	[SerializeField] private bool hqOutline = false;

	private Text textComponent;

	[SerializeField] private bool onlyInitialCharactersGenerateDepth = true;
	public bool OnlyInitialCharactersGenerateDepth
	{
		get{ return onlyInitialCharactersGenerateDepth; }
		// The setters mark the graphic's vertices dirty so ModifyMesh reruns with the new setting.
		set 
		{ 
			onlyInitialCharactersGenerateDepth = value; 
			if (graphic != null) {
				graphic.SetVerticesDirty ();
			} 
		} 
	}

	public bool HqOutline
	{
		get{ return hqOutline; }
		set 
		{   
			hqOutline = value;
			if (graphic != null) {
				graphic.SetVerticesDirty ();
			}
		}
	}

	private Text TextComponent
	{
		get
		{
			if (textComponent == null) {
				textComponent = GetComponent<Text> ();
			}
			return textComponent;
		}
	}

	readonly List<UIVertex> verts = new List<UIVertex> ();

	protected BetterOutline () {}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!this.IsActive() || TextComponent.text.Length == 0)
			return;
		
		verts.Clear();

		vh.GetUIVertexStream(verts);

		List<UIVertex> workVerts;
		if (onlyInitialCharactersGenerateDepth) {
			// Each visible character is one quad of 6 triangle-list vertices, so 5 visible
			// characters take the last 30 vertices. GetRange returns a separate list, leaving
			// verts intact for the later append.
			workVerts = verts.GetRange (verts.Count - (TextComponent.cachedTextGenerator.characterCountVisible * 6), TextComponent.cachedTextGenerator.characterCountVisible * 6);
		}
		else {
			workVerts = verts;
		}

		if (workVerts.Count == 0) {
			return;
		}

		// Each pass starts where the previous count ended: with N vertices the first pass covers
		// 0..N and the next N..2N, so every pass works on the most recently appended block.
		int start = 0;
		int end = 0;
		for (int i = -1; i <= 1; i++) {
			for (int j = -1; j <= 1; j++) {
				if (i == 0 || j == 0) {
					continue;
				}

				start = end;
				end = workVerts.Count;
				// The 0.707 factor keeps diagonal offsets about as long as the axis distance: an
				// effectDistance of (2, 2) gives offsets of about (±1.41, ±1.41).
				ApplyShadowZeroAlloc(workVerts, effectColor, start, workVerts.Count, i * effectDistance.x * 0.707f, j * effectDistance.y * 0.707f);
			}
		}

		if (hqOutline) 
		{
			start = end;
			end = workVerts.Count;
			ApplyShadowZeroAlloc(workVerts, effectColor, start, workVerts.Count, -effectDistance.x, 0f);
			start = end;
			end = workVerts.Count;
			ApplyShadowZeroAlloc(workVerts, effectColor, start, workVerts.Count, effectDistance.x, 0f);
			start = end;
			end = workVerts.Count;
			ApplyShadowZeroAlloc(workVerts, effectColor, start, workVerts.Count, 0f, -effectDistance.y);
			start = end;
			ApplyShadowZeroAlloc(workVerts, effectColor, start, workVerts.Count, 0f, effectDistance.y);
		}

		if (onlyInitialCharactersGenerateDepth) {
			// Drops the trailing block of characterCountVisible quads and appends the full
			// original stream, so the text is drawn after the outline copies.
			workVerts.RemoveRange (workVerts.Count - (TextComponent.cachedTextGenerator.characterCountVisible * 6), TextComponent.cachedTextGenerator.characterCountVisible * 6);
			workVerts.AddRange (verts);
		}

		vh.Clear();
		vh.AddUIVertexTriangleStream(workVerts);
	}
}

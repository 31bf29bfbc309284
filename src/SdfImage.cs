/*
 * Image that, when it has a sprite, replaces the default mesh with a single quad and stores an
 * anti-aliasing band in the second UV channel of every vertex. OnPopulateMesh compares the
 * sprite's unpadded pixel size with the on-screen size from GetDrawingDimensions, so the band
 * narrows as the sprite is drawn larger. Without a sprite the base Image mesh is used.
 */
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class SdfImage : Image {
	static readonly Vector4 s_DefaultTangent = new Vector4(1f, 0f, 0f, -1f);
	static readonly Vector3 s_DefaultNormal  = Vector3.back;

	const float softness = 0.125f;
	const float edge     = 0.5f;
	const float aaMax    = 0.49f;

	public float antiAliasScale = 1f;

	protected override void OnPopulateMesh(VertexHelper vh) {
		if (overrideSprite == null) {
			base.OnPopulateMesh(vh);
			return;
		}

		var v = GetDrawingDimensions(preserveAspect);
		var u = DataUtility.GetOuterUV(overrideSprite);
	
		var s = overrideSprite.rect.size;
		var padding = DataUtility.GetPadding(overrideSprite);
		s.x -= padding.x + padding.z;
		s.y -= padding.y + padding.w;
		var inputMagnitude = s.magnitude;

		var outputMagnitude = new Vector3(v.z - v.x, v.w - v.y).magnitude * canvas.scaleFactor * antiAliasScale;
		// Example: a 100x100 sprite without padding (magnitude about 141.4) drawn at 200x200 with
		// both scale factors 1 (about 282.8) gives aa = 0.125 * 0.5 = 0.0625, so uv2 = (0.4375,
		// 0.5625); the 0.49 cap keeps the band inside 0 to 1.
		var aa = Mathf.Min(aaMax, softness * inputMagnitude / outputMagnitude);
		var uv2 = new Vector2(edge - aa, edge + aa);

		var color = this.color;

		vh.Clear();

		vh.AddVert(new Vector3(v.x, v.y), color, new Vector2(u.x, u.y), uv2, s_DefaultNormal, s_DefaultTangent);
		vh.AddVert(new Vector3(v.x, v.w), color, new Vector2(u.x, u.w), uv2, s_DefaultNormal, s_DefaultTangent);
		vh.AddVert(new Vector3(v.z, v.w), color, new Vector2(u.z, u.w), uv2, s_DefaultNormal, s_DefaultTangent);
		vh.AddVert(new Vector3(v.z, v.y), color, new Vector2(u.z, u.y), uv2, s_DefaultNormal, s_DefaultTangent);

		vh.AddTriangle(0, 1, 2);
		vh.AddTriangle(2, 3, 0);
	}

	private Vector4 GetDrawingDimensions(bool shouldPreserveAspect) {
		var padding = overrideSprite == null ? Vector4.zero : DataUtility.GetPadding(overrideSprite);
		var size = overrideSprite == null ? Vector2.zero : new Vector2(overrideSprite.rect.width, overrideSprite.rect.height);

		Rect r = GetPixelAdjustedRect();

		int spriteW = Mathf.RoundToInt(size.x);
		int spriteH = Mathf.RoundToInt(size.y);

		// Padding as fractions of the sprite size, so the quad covers only the area inside the
		// padding.
		var v = new Vector4(
			padding.x / spriteW,
			padding.y / spriteH,
			(spriteW - padding.z) / spriteW,
			(spriteH - padding.w) / spriteH);

		if (shouldPreserveAspect && size.sqrMagnitude > 0.0f) {
			var spriteRatio = size.x / size.y;
			var rectRatio   = r.width / r.height;

			// The rect is shrunk on one axis and shifted by the pivot. Example: a 200x100 rect and
			// a 100x100 sprite take the else branch, width becomes 100 and x moves by 100 *
			// pivot.x.
			if (spriteRatio > rectRatio) {
				var oldHeight = r.height;
				r.height = r.width * (1.0f / spriteRatio);
				r.y += (oldHeight - r.height) * rectTransform.pivot.y;
			} else {
				var oldWidth = r.width;
				r.width = r.height * spriteRatio;
				r.x += (oldWidth - r.width) * rectTransform.pivot.x;
			}
		}

		v = new Vector4(r.x + r.width * v.x, r.y + r.height * v.y, r.x + r.width * v.z, r.y + r.height * v.w);

		return v;
	}
}

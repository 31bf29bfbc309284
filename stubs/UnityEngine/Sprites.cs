// Stand-in for Unity's sprite data utility: a sprite's UV rect in its texture and its packing padding.
namespace UnityEngine.Sprites
{
	public static class DataUtility
	{
		public static Vector4 GetOuterUV(Sprite sprite)
		{
			Texture2D t = sprite.texture;
			if (t == null || t.width == 0 || t.height == 0)
				return new Vector4(0f, 0f, 1f, 1f);
			Rect r = sprite.rect;
			return new Vector4(r.xMin / t.width, r.yMin / t.height, r.xMax / t.width, r.yMax / t.height);
		}

		/// <summary>Sprites made with Sprite.Create are not tightly packed: their texture rect is
		/// their rect, so no side is trimmed.</summary>
		public static Vector4 GetPadding(Sprite sprite)
		{
			return Vector4.zero;
		}
	}
}

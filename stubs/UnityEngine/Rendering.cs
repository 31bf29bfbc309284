// Stand-in for Unity's rendering: cameras, renderers, textures, sprites and quality settings keep
// their state and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, WorldSpace }

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float[] layerCullDistances = new float[32];
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		/// <summary>
		/// Draws nothing, so targetTexture and the screen are left as they were; Unity renders the
		/// camera's view into them.
		/// </summary>
		public void Render()
		{
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float w = Mathf.Max(1, targetTexture != null ? targetTexture.width : Screen.width);
			float h = Mathf.Max(1, targetTexture != null ? targetTexture.height : Screen.height);
			Vector3 local = new Vector3((2f * position.x / w - 1f) * tan * w / h, (2f * position.y / h - 1f) * tan, 1f);
			Vector3 dir = transform.rotation * local;
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			Array.Resize(ref positions, Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
	}

	public class Mesh : Object
	{
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Color> globalColors = new Dictionary<string, Color>();

		public static void SetGlobalColor(string name, Color color)
		{
			// Colours are stored, but no shader reads them here.
			globalColors[name] = color;
		}
	}

	public class Material : Object
	{
	}

	public class Texture : Object
	{
		public int anisoLevel = 1;
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public int antiAliasing = 1;

		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public class Texture2D : Texture
	{
		readonly Color32[] pixels;
		public readonly TextureFormat format;

		/// <summary>
		/// mipmap is ignored: no mip chain is made, as Unity would make when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = true)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color32[width * height];
		}

		/// <summary>Copies the active render target (or the screen) into the texture. Nothing is
		/// drawn, so the pixels read are the cleared target: opaque black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (destX + x >= 0 && destX + x < width && destY + y >= 0 && destY + y < height)
						pixels[(destY + y) * width + destX + x] = new Color32(0, 0, 0, 255);
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int bpp = alpha ? 4 : 3;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color32 p = pixels[y * width + x];
						z.WriteByte(p.r); z.WriteByte(p.g); z.WriteByte(p.b);
						if (alpha) z.WriteByte(p.a);
					}
				}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BigEndian(header, 0, width);
			BigEndian(header, 4, height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BigEndian(b, 0, data.Length);
			for (int i = 0; i < 4; i++)
				b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			BigEndian(b, 8 + data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// The pivot is ignored and not stored; Unity keeps it as the sprite's pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public static class QualitySettings
	{
		public static float shadowDistance = 40f;
	}

	public static class StaticBatchingUtility
	{
		/// <summary>Merges meshes for drawing; with no renderer there is nothing to merge.</summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}
}

// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and Font (Unity engine): textures keep their size
// and pixels; a RenderTexture holds only the background colour of the last camera rendered into it (nothing is
// drawn); a Sprite is a blank placeholder with a rect.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		BGRA32 = 14
	}

	public class Texture : Object
	{
		[SerializeField]
		protected int m_Width;
		[SerializeField]
		protected int m_Height;

		protected Texture()
		{
		}

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
	}

	public sealed class Texture2D : Texture
	{
		[SerializeField]
		TextureFormat m_Format;
		[SerializeField]
		Color32[] m_Pixels;
		[SerializeField]
		bool m_MipChain;

		Texture2D() : this(2, 2)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			m_Width = width;
			m_Height = height;
			m_Format = textureFormat;
			m_MipChain = mipChain;
			m_Pixels = new Color32[Math.Max(0, width * height)];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Opaque(m_Pixels[i]);
		}

		// A format without alpha reads back opaque.
		Color32 Opaque(Color32 c)
		{
			if (m_Format == TextureFormat.RGB24 || m_Format == TextureFormat.RGB565 || m_Format == TextureFormat.DXT1) c.a = 255;
			return c;
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])m_Pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length < m_Pixels.Length)
			{
				Debug.LogError("Texture2D.SetPixels32: size of data to be filled was larger than the size of data available in the source array.");
				return;
			}
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Opaque(colors[i]);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = Opaque(color);
		}

		/// <summary>Copies the given screen rect of RenderTexture.active (black for the screen: nothing is drawn) to (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var active = RenderTexture.active;
			Color32 fill = active != null ? (Color32)active.contents : new Color32(0, 0, 0, 255);
			int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++) SetPixel(destX + x, destY + y, fill);
			}
		}

		/// <summary>Nothing to upload.</summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>The texture that ReadPixels reads; null is the screen.</summary>
		public static RenderTexture active { get; set; }

		[SerializeField]
		int m_Depth;

		// The colour the whole texture holds: what the last camera rendering into it cleared it to.
		internal Color contents = Color.black;

		RenderTexture() : this(256, 256, 0)
		{
		}

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			m_Depth = depth;
		}
	}

	/// <summary>A placeholder for art: it has a rect in its texture and a size in world units, and no pixels of its own.</summary>
	public sealed class Sprite : Object
	{
		[SerializeField]
		Texture2D m_Texture;
		[SerializeField]
		Rect m_Rect;
		[SerializeField]
		Vector2 m_Pivot;
		[SerializeField]
		float m_PixelsPerUnit = 100f;

		Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		/// <summary>pivot is normalized to the rect (0.5, 0.5 is the centre).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			var sprite = new Sprite
			{
				m_Texture = texture,
				m_Rect = rect,
				m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				m_PixelsPerUnit = pixelsPerUnit
			};
			if (texture != null) sprite.name = texture.name;
			return sprite;
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		/// <summary>The box of the sprite in its local space (world units), around its pivot.</summary>
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				var center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}

	public sealed class Font : Object
	{
		public Font()
		{
		}
	}
}

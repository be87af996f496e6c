// Stand-in for UnityEngine.Camera (Unity engine): holds its settings, renders nothing; the projection between world,
// viewport and screen (origin bottom-left, z = distance along the view) is real, from fieldOfView and the transform.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField]
		float m_FieldOfView = 60f;
		[SerializeField]
		bool m_Orthographic;
		[SerializeField]
		float m_OrthographicSize = 5f;
		[SerializeField]
		float m_NearClipPlane = 0.3f;
		[SerializeField]
		float m_FarClipPlane = 1000f;
		[SerializeField]
		int m_CullingMask = -1;
		[SerializeField]
		CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		[SerializeField]
		Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		[SerializeField]
		RenderTexture m_TargetTexture;
		[SerializeField]
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField]
		DepthTextureMode m_DepthTextureMode;
		[SerializeField]
		bool m_LayerCullSpherical;
		[SerializeField]
		float[] m_LayerCullDistances = new float[32];
		float m_Aspect = -1f;

		/// <summary>The first enabled camera tagged "MainCamera" in the scene.</summary>
		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public float farClipPlane
		{
			get { return m_FarClipPlane; }
			set { m_FarClipPlane = value; }
		}

		public int cullingMask
		{
			get { return m_CullingMask; }
			set { m_CullingMask = value; }
		}

		public RenderTexture targetTexture
		{
			get { return m_TargetTexture; }
			set { m_TargetTexture = value; }
		}

		/// <summary>The viewport rect, normalized to the screen.</summary>
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = value; }
		}

		public DepthTextureMode depthTextureMode
		{
			get { return m_DepthTextureMode; }
			set { m_DepthTextureMode = value; }
		}

		public bool layerCullSpherical
		{
			get { return m_LayerCullSpherical; }
			set { m_LayerCullSpherical = value; }
		}

		public float[] layerCullDistances
		{
			get { return (float[])m_LayerCullDistances.Clone(); }
			set
			{
				if (value == null || value.Length != 32) throw new ArgumentException("Array needs to contain exactly 32 floats for layerCullDistances.");
				m_LayerCullDistances = (float[])value.Clone();
			}
		}

		int TargetWidth
		{
			get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
		}

		int TargetHeight
		{
			get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
		}

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight); }
		}

		public int pixelWidth
		{
			get { return Mathf.RoundToInt(pixelRect.width); }
		}

		public int pixelHeight
		{
			get { return Mathf.RoundToInt(pixelRect.height); }
		}

		/// <summary>Width over height of the view; follows the screen until set.</summary>
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
			set { m_Aspect = value; }
		}

		/// <summary>Nothing is drawn: the target texture is only cleared to the background colour.</summary>
		public void Render()
		{
			// A Skybox clear fills the texture with the background colour here, the same as
			// SolidColor does. Unity draws the skybox instead.
			if (m_TargetTexture != null && (m_ClearFlags == CameraClearFlags.Skybox || m_ClearFlags == CameraClearFlags.SolidColor))
			{
				m_TargetTexture.contents = m_BackgroundColor;
			}
		}

		// Half the view's extent at distance 1 (perspective) or in world units (orthographic), vertically.
		float HalfHeight(float distance)
		{
			return m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = m_Orthographic ? HalfHeight(1f) : HalfHeight(local.z);
			if (halfHeight == 0f) halfHeight = float.Epsilon;
			float halfWidth = halfHeight * aspect;
			return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			float halfWidth = halfHeight * aspect;
			var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			var r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			var r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		/// <summary>The ray from the near plane through the viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			var direction = m_Orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4
	}

	public static class Screen
	{
		/// <summary>
		/// This stub has a fixed 1920 by 1080 size that nothing changes. Unity reports the size of
		/// the actual window or display, so here pixelRect, aspect and the screen-point conversions
		/// of a camera without a target texture always use these numbers.
		/// </summary>
		static int screenWidth = 1920;
		static int screenHeight = 1080;

		public static int width
		{
			get { return screenWidth; }
		}

		public static int height
		{
			get { return screenHeight; }
		}
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}
}

// Stand-in for UnityEngine.Light and Projector (Unity engine): they keep their settings and light or project nothing.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		[SerializeField]
		LightType m_Type = LightType.Directional;
		[SerializeField]
		Color m_Color = Color.white;
		[SerializeField]
		float m_Intensity = 1f;
		[SerializeField]
		float m_Range = 10f;

		public LightType type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public float intensity
		{
			get { return m_Intensity; }
			set { m_Intensity = value; }
		}

		public float range
		{
			get { return m_Range; }
			set { m_Range = value; }
		}
	}

	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2
	}

	public sealed class Projector : Behaviour
	{
		[SerializeField]
		float m_OrthographicSize = 10f;
		[SerializeField]
		bool m_Orthographic;
		[SerializeField]
		float m_FieldOfView = 30f;
		[SerializeField]
		Material m_Material;

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}
	}
}

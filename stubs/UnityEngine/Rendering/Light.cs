// Stand-in for UnityEngine.Light and Projector (Unity engine): they keep their settings and light or project nothing.
namespace UnityEngine
{
	/// <summary>
	/// Has none of the members of Unity's Light.
	/// </summary>
	public sealed class Light : Behaviour
	{
	}

	public sealed class Projector : Behaviour
	{
		[SerializeField]
		float m_OrthographicSize = 10f;

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}
	}
}

// Stand-in for UnityEngine.TextMesh (Unity engine): keeps its text and look; the `screen` command prints the text
// while its object is active and its MeshRenderer (if any) is enabled.
namespace UnityEngine
{
	public sealed class TextMesh : Component, IScreenText
	{
		[SerializeField]
		string m_Text = "";
		[SerializeField]
		Color m_Color = Color.white;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		string IScreenText.ScreenText
		{
			get { return m_Text; }
		}

		bool IScreenText.Visible
		{
			get
			{
				if (destroyed || gameObject == null || !gameObject.activeInHierarchy) return false;
				var meshRenderer = GetComponent<MeshRenderer>();
				return meshRenderer == null || meshRenderer.enabled;
			}
		}
	}
}

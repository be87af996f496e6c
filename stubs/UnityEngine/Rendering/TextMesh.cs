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
		[SerializeField]
		int m_FontSize;
		[SerializeField]
		float m_CharacterSize = 1f;
		[SerializeField]
		TextAnchor m_Anchor = TextAnchor.UpperLeft;
		[SerializeField]
		TextAlignment m_Alignment = TextAlignment.Left;
		[SerializeField]
		Font m_Font;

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

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public float characterSize
		{
			get { return m_CharacterSize; }
			set { m_CharacterSize = value; }
		}

		public TextAnchor anchor
		{
			get { return m_Anchor; }
			set { m_Anchor = value; }
		}

		public TextAlignment alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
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

	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}
}

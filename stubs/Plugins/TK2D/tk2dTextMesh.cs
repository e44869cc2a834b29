// Stand-in for 2D Toolkit's tk2dTextMesh and tk2dFontData: a text mesh keeps the text, colour, font and layout set; nothing is drawn.
using UnityEngine;

// A font asset; the scripts tell fonts apart by the object's name.
public class tk2dFontData : MonoBehaviour
{
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
	public tk2dFontData font { get; set; }
	public bool formatting { get; set; }
	public int wordWrapWidth { get; set; }
	public TextAnchor anchor { get; set; } = TextAnchor.LowerLeft;

	// No mesh is built, so the text as set is the text shown.
	public void Commit()
	{
	}

	// Nothing is measured, so no text overruns and the text stays as it is.
	public void CheckOverset()
	{
	}
}

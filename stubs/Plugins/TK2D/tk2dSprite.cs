// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite) and tk2dSpriteCollectionData: they keep the sprite, colour and size set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

// There are no atlases here: a collection holds every sprite name asked of it, each under a fixed id.
public class tk2dSpriteCollectionData
{
	public static readonly tk2dSpriteCollectionData Shared = new tk2dSpriteCollectionData();
	public readonly List<string> spriteNames = new List<string>();

	public int GetSpriteIdByName(string name)
	{
		int id = spriteNames.IndexOf(name);
		if (id < 0)
		{
			id = spriteNames.Count;
			spriteNames.Add(name);
		}
		return id;
	}
}

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection = tk2dSpriteCollectionData.Shared;
	public Color color { get; set; } = Color.white;
	public int spriteId { get; set; }

	public int GetSpriteIdByName(string name) { return Collection.GetSpriteIdByName(name); }

	public void SetSprite(string name) { spriteId = GetSpriteIdByName(name); }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; } = new Vector2(50f, 50f);
}

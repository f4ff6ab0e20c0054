// Stand-in for 2D Toolkit (tk2d) sprite collections: tk2dSpriteCollectionData (a component holding
// the sprite definitions) and tk2dSpriteDefinition (name, uvs, material, bounds). Plain data.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    /// <summary>The collection for the current platform; there is one set of art here, so itself.</summary>
    public tk2dSpriteCollectionData inst { get { return this; } }

    /// <summary>The index of the definition with that name; 0 (the first sprite) when none has it.</summary>
    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
        return 0;
    }
}

[System.Serializable]
public class tk2dSpriteDefinition
{
    public string name;
    public Vector2[] uvs = new Vector2[0];
    public Material materialInst;
    /// <summary>The untrimmed bounds: [0] the centre, [1] the size.</summary>
    public Vector3[] boundsData = { Vector3.zero, Vector3.zero };

    public Bounds GetBounds() { return new Bounds(boundsData[0], boundsData[1]); }
}

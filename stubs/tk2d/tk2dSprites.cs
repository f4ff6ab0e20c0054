// Stand-in for 2D Toolkit (tk2d) sprites: tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite,
// tk2dTiledSprite and tk2dAnimatedSprite. Renderer parts kept as state (collection, sprite id,
// colour, scale, dimensions); nothing is drawn. Bounds come from the sprite definition or the
// dimensions, times the scale.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;

    public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }
    public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        Collection = newCollection;
        spriteId = newSpriteId;
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return Collection == null ? null : Collection.inst.spriteDefinitions[spriteId];
    }

    /// <summary>The sprite's bounds in its own space, scale included (not the transform's).</summary>
    public virtual Bounds GetBounds()
    {
        tk2dSpriteDefinition def = GetCurrentSpriteDef();
        if (def == null) return new Bounds(Vector3.zero, Vector3.zero);
        return Scaled(def.GetBounds());
    }

    protected Bounds Scaled(Bounds b)
    {
        Vector3 size = Vector3.Scale(b.size, scale);
        return new Bounds(Vector3.Scale(b.center, scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    /// <summary>Asks for a second uv channel on the sprite's mesh (the highlight shaders read it).</summary>
    [SerializeField] bool _setUv2;
    public bool SetUv2 { get { return _setUv2; } set { _setUv2 = value; } }
}

public class tk2dAnimatedSprite : tk2dSprite
{
}

/// <summary>A sprite stretched to a size in pixels (one unit a pixel), anchored at its lower left.</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
    public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

    public override Bounds GetBounds() { Vector3 size = dimensions; return Scaled(new Bounds(size * 0.5f, size)); }
}

/// <summary>A sprite repeated over a size in pixels (one unit a pixel), anchored at its lower left.</summary>
public class tk2dTiledSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
    public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

    public override Bounds GetBounds() { Vector3 size = dimensions; return Scaled(new Bounds(size * 0.5f, size)); }
}

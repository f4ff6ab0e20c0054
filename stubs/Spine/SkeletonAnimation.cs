// Stand-in for the Spine runtime for Unity (spine-unity, an older version with the game's local
// additions: rendered, OnRendered, overrideVertexColor, vertexColor, useMaskMaterial,
// runOnRenderMaskedObjectCallback). SkeletonRenderer and SkeletonAnimation are components in the
// global namespace; AnimationState and TrackEntry are in namespace Spine. State only: no skeleton
// data is loaded (so no track plays) and nothing is drawn; a render is the LateUpdate of an
// enabled renderer.
using UnityEngine;

public delegate void SkeletonRendererDelegate(SkeletonRenderer skeletonRenderer);

public class SkeletonRenderer : MonoBehaviour
{
    public bool useMaskMaterial;
    public bool runOnRenderMaskedObjectCallback;
    public bool overrideVertexColor;
    public Color vertexColor = Color.white;

    /// <summary>True once the skeleton has rendered.</summary>
    public bool rendered { get; private set; }
    /// <summary>Raised after each render.</summary>
    public event SkeletonRendererDelegate OnRendered;

    protected virtual void LateUpdate()
    {
        rendered = true;
        OnRendered?.Invoke(this);
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    public float timeScale = 1f;
    public Spine.AnimationState state = new Spine.AnimationState();
}

namespace Spine
{
    public class AnimationState
    {
        /// <summary>The entry playing on that track: none, as no skeleton data is loaded.</summary>
        public TrackEntry GetCurrent(int trackIndex) { return null; }
    }

    public class TrackEntry
    {
        /// <summary>Seconds played of the track's animation.</summary>
        public float Time { get; set; }
    }
}

// Stand-in for RageSpline: the RageSpline component and its IRageSpline interface, with the
// members the game calls (outline colours, the spline's points, mesh refresh and hide flags, the
// last a local addition). Points and colours are kept as state; no mesh is built.
using System.Collections.Generic;
using UnityEngine;

public interface IRageSpline
{
    Color GetOutlineColor1();
    void SetOutlineColor1(Color color);
    void SetOutlineColor2(Color color);
    void ClearPoints();
    void AddPoint(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural);
    void SetPoint(int index, Vector3 position);
    void RefreshMesh(bool refreshFillTriangulation, bool refreshEdgeTriangulation, bool refreshPhysics);
    void SetMeshHideFlags(HideFlags flags);
}

public class RageSpline : MonoBehaviour, IRageSpline
{
    [System.Serializable]
    public class Point
    {
        public Vector3 position, inCtrl, outCtrl;
        public float width = 1f;
        public bool natural;
    }

    public Color outlineColor1 = Color.black;
    public Color outlineColor2 = Color.black;
    public List<Point> points = new List<Point>();
    public HideFlags meshHideFlags;

    public Color GetOutlineColor1() { return outlineColor1; }
    public void SetOutlineColor1(Color color) { outlineColor1 = color; }
    public void SetOutlineColor2(Color color) { outlineColor2 = color; }

    public void ClearPoints() { points.Clear(); }

    /// <summary>Inserts a point before the one at index (at the end when index is the count).</summary>
    public void AddPoint(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
    {
        points.Insert(index, new Point { position = position, inCtrl = inCtrl, outCtrl = outCtrl, width = width, natural = natural });
    }

    public void SetPoint(int index, Vector3 position) { points[index].position = position; }

    /// <summary>Where the library rebuilds the spline's mesh from the points; no mesh here.</summary>
    public void RefreshMesh(bool refreshFillTriangulation, bool refreshEdgeTriangulation, bool refreshPhysics) { }

    public void SetMeshHideFlags(HideFlags flags) { meshHideFlags = flags; }
}

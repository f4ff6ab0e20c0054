// Stand-in for Vectrosity (Vectrosity.VectorLine): a line through a list of 3D points with a width,
// type, joins, material, colour and layer, kept as state. Draw3D is where the library builds the
// line's mesh from the points; nothing is drawn here.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous }
    public enum Joins { Weld }

    public class VectorLine
    {
        public string name;
        /// <summary>The caller's list itself: changes to it are the line's changes.</summary>
        public List<Vector3> points3;
        public float lineWidth;
        public LineType lineType;
        public Joins joins;
        public bool active = true;
        public Material material;
        public Color color = Color.white;
        public int layer;

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins)
        {
            this.name = name;
            points3 = points;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
        }

        public void Draw3D() { }

        /// <summary>Removes the line and sets the reference to null.</summary>
        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            line.active = false;
            line = null;
        }
    }
}

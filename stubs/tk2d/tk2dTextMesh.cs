// Stand-in for 2D Toolkit (tk2d) tk2dTextMesh: a text renderer kept as state (its text).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";
    public string text { get { return _text; } set { _text = value; } }
}

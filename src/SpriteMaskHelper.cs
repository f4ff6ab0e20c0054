/*
 * Holds mask texture, shader and material references set in the inspector.
 */
using UnityEngine;

public class SpriteMaskHelper : MonoBehaviour
{
	public Texture _mask;

	public Shader _shader;

	public Material _mat;
}

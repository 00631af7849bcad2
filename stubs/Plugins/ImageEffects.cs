// Stands in for Unity Standard Assets' image effects (ImageEffectBase, Blur); nothing is rendered.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
	Material m_material;
	protected Material material { get { if (m_material == null) m_material = new Material(shader); return m_material; } }
}

public class Blur : MonoBehaviour
{
	public int iterations = 3;
}

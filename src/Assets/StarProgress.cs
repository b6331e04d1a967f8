/*
 * Awake keeps the starting scale and a material for this star; each Set call then writes scale and
 * "_TintColor" from those, so neither depends on which was called before.
 */
using UnityEngine;

// A star of a constellation on the Progress screen: lit when unlocked, a smaller faint star otherwise.
[RequireComponent(typeof(MeshRenderer))]
public class StarProgress : MonoBehaviour
{
	public Color _ColorActive = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color _ColorNotActive = new Color(0.5f, 0.5f, 0.5f, 0.25f);
	
	private Transform m_COTransform;
	private Vector3 m_vInitScale;
	private Material m_COMaterial;
	
	//----------------------------
	void Awake()
	{
		m_COTransform = transform;
		m_vInitScale = m_COTransform.localScale;
		m_COMaterial = renderer.material;
	}
	
	//----------------------------
	public void SetStarActive(float fBlend)
	{
		Color vColor = _ColorActive;
		// fBlend scales only the alpha: with the default active color, 0.5 gives a tint alpha of
		// 0.5.
		vColor.a *= fBlend;
		m_COTransform.localScale = m_vInitScale;
		m_COMaterial.SetColor("_TintColor", vColor);
	}
	
	//----------------------------
	public void SetStarNotActive(float fScale)
	{
		// Measured from the Awake scale, so two calls with 0.5 still give half size, not a
		// quarter.
		m_COTransform.localScale = m_vInitScale * fScale;
		m_COMaterial.SetColor("_TintColor", _ColorNotActive);
	}
}

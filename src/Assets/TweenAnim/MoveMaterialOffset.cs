using UnityEngine;

// Scrolls the "_MainTex" offset of the object's material while enabled.
public class MoveMaterialOffset : MonoBehaviour
{
	public Vector2 _Speed = new Vector2(0.1f, 0.0f);		// UV per second
	
	private Material m_COMaterial;
	
	//----------------------------
	void Awake()
	{
		m_COMaterial = renderer.material;
	}
	
	//----------------------------
	void Update()
	{
		Vector2 vOffset = m_COMaterial.GetTextureOffset("_MainTex") + _Speed * Time.deltaTime;
		vOffset.x = Mathf.Repeat(vOffset.x, 1.0f);
		vOffset.y = Mathf.Repeat(vOffset.y, 1.0f);
		m_COMaterial.SetTextureOffset("_MainTex", vOffset);
	}
}

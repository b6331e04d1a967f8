/*
 * With chance _Probability, gives this object's material a texture picked uniformly from
 * _Textures; otherwise, or when the array is empty, the material keeps its current texture.
 */
using UnityEngine;

public class HutInhabitantRandomizer : MonoBehaviour {
	
	public Texture2D[] 	_Textures;
	public float		_Probability;
	
	private	MeshRenderer _MeshRenderer;
	
	// Use this for initialization
	void Start () {
		
		_MeshRenderer 	  = gameObject.GetComponent<MeshRenderer>();
		if (Random.value <= _Probability)
		{
			if (_Textures.Length > 1)
			{
				_MeshRenderer.material.mainTexture = _Textures[Random.Range(0,_Textures.Length)];
			}
			else if (_Textures.Length == 1)
			{
				_MeshRenderer.material.mainTexture = _Textures[0];
			}
		}
	}
}

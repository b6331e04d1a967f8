using UnityEngine;

[AddComponentMenu ("Scripts/GUI/PlanetNebula")]
public class PlanetNebula : MonoBehaviour
{
	//The speed on each rotation axis
	public float RotateXSpeed;
	public float RotateYSpeed;
	public float RotateZSpeed;
	
	//Object Transform
	private Transform m_COTransform;
	
	void Awake()
	{
		//Get The objects transform
		m_COTransform = transform;
		
	}

	
	void Update()
	{
		//Update the rotation of the object acording with the speed on each axis, once per frame
		m_COTransform.rotation = Quaternion.Euler(RotateXSpeed, RotateYSpeed,RotateZSpeed)*m_COTransform.rotation;
		
	}
}

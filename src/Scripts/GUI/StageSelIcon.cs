/*
 * Holds the icon's world rotation at identity, so it stays unrotated whatever its parent does.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/StageSelIcon")]
public class StageSelIcon : MonoBehaviour {

	//#####################################################################
	//								 Vars
	//#####################################################################
	
	private	Transform		m_COTransform;
	
	//rotation
	private	Quaternion		m_mRot1 						= new Quaternion();
	
	
	//#####################################################################
	// 								Unity - Kool Functions
	//#####################################################################

	//---------------------------------------------------------------------
	void Start () 
	{
	   // The transform is cached once here, so Update does not look up the transform property
	   // every frame.
	   m_COTransform			= transform;
	  m_mRot1					= Quaternion.Euler(0.0f, 0.0f, 0.0f);
	}
	//---------------------------------------------------------------------
	void Update () 
	{
		// The rotation is written only when it differs, and this runs every frame, so a parent
		// rotation is undone within the same frame.
		if(m_COTransform.rotation != m_mRot1)
		{
			m_COTransform.rotation		= m_mRot1;
		}
	}
	
	
	//#####################################################################
	// 								Events
	//#####################################################################
	private	void EvClick()
	{
	}
	
	
}

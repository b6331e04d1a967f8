/*
 * Forwards trigger enter and stay events from this collider to its parent object.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tower/ObjectDetectionRng")]
public class ObjectDetectionRng : MonoBehaviour
{
	private void OnTriggerEnter( Collider collider )
	{
		transform.parent.SendMessage( "OnTriggerEnter", collider );
	}

	private void OnTriggerStay( Collider collider )
	{
		transform.parent.SendMessage( "OnTriggerStay", collider );
	}
}

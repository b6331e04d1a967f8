/*
 * Lets a single touch spin a Rigidbody object. A touch that begins on its collider starts Spin,
 * which turns the transform so the touched surface point follows the finger. When the touch lifts
 * or leaves the collider, the loop ends and Kick turns the latest direction change into an angular
 * velocity. Only the first touch is read; without touches nothing happens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof (Rigidbody))]
public class DragRotateC : MonoBehaviour
{
	#region variable
	/*pubic*/
	public int numberAverages = 3;
	/*protected*/
	/*private*/
	private Quaternion originalRotation;
	private Quaternion offsetRotation;
	private bool m_bHitt;
	private AudioSource m_COSfx;
	private Transform m_COTransform;	
	private Rigidbody m_CORigidbody;
	private int m_nNumRotations;
	#endregion
	
	#region initialization
	void Awake()
	{
		// At least 1, so the later average divides by a positive count and the history list is
		// never empty for RemoveAt(0).
		numberAverages = Mathf.Clamp(numberAverages, 1, numberAverages);
		m_bHitt = false;
		m_COSfx = GetComponent<AudioSource>();
		m_COTransform = transform;
		m_CORigidbody = rigidbody;
	}
	#endregion
	
	#region update	
	void Update()
	{
		if (IsTouchPressedDown() && !m_bHitt)
		{
			m_CORigidbody.angularVelocity = Vector3.zero;

			RaycastHit planetHit;
			if (collider.Raycast (Camera.main.ScreenPointToRay(GetMousePos()), out planetHit, Mathf.Infinity))
			{
				originalRotation = m_COTransform.rotation;
				Vector3 dir = planetHit.point - m_COTransform.position;
				// The inverse look rotation cancels the direction to the first hit, so later
				// rotations apply only the change in direction since the touch began.
				offsetRotation = Quaternion.Inverse(Quaternion.LookRotation(dir));

				m_bHitt = true;
				StartCoroutine(Spin(dir));
			}
			else
			{				
				m_bHitt = false;
			}
		}
		
		if (IsTouchUp() && m_bHitt)
		{
			m_bHitt = false;
		}
	}
	#endregion
	#region normalne
	IEnumerator Spin(Vector3 dir)
	{				
		List<Vector3> previousDirList = new List<Vector3>();
		bool finger_left_planet = false;
		
		// Filled with zero vectors; a drag shorter than numberAverages frames averages these in
		// and pulls the average toward zero.
		for (int i = 0; i < numberAverages; i++)
		{
			previousDirList.Add(new Vector3());
		}

		Vector3 currentDir = dir;

		// Update clears m_bHitt on touch up, SetDragEnable(false) clears it, and a ray that misses
		// clears it.
		while (m_bHitt) 
		{
			RaycastHit planetHit;
			if (collider.Raycast (Camera.main.ScreenPointToRay(GetMousePos()), out planetHit, Mathf.Infinity))
			{				
				if (finger_left_planet) 
				{			
					m_CORigidbody.angularVelocity = Vector3.zero;
				
					originalRotation = m_COTransform.rotation;
					dir = planetHit.point - m_COTransform.position;
					offsetRotation = Quaternion.Inverse(Quaternion.LookRotation(dir));
					currentDir = dir;
					finger_left_planet = false;	
				}

				// Sliding window holding the last numberAverages directions.
				previousDirList.RemoveAt(0);
				previousDirList.Add(currentDir);
				 currentDir = planetHit.point - m_COTransform.position;
				 transform.rotation = Quaternion.LookRotation(currentDir) * offsetRotation * originalRotation;			
			}
			else
			{				
				m_bHitt = false;
			}

			yield return null;
		}
		
		if (!finger_left_planet) 
		{						
			Vector3 avgPreviousDir = Vector3.zero;
			
			foreach (Vector3 vec in previousDirList)
			{
				avgPreviousDir += vec;	
			}
			
			avgPreviousDir /= (float)numberAverages;

			Kick(currentDir, avgPreviousDir);			
		}
		
		yield return null;
		
	}
	
	private void Kick(Vector3 r2, Vector3 r1) 
	{		
		// Angular velocity = r x v / |r|^2, with v estimated from the change between the averaged
		// older direction and the current one over one frame.
		Vector3 dr = (r2 - r1) / Time.deltaTime;
		m_CORigidbody.angularVelocity = Vector3.Cross(r2, dr) / Mathf.Pow(r2.magnitude, 2);
			
		 // The sound starts only above 4 rad/s and only if it is not already playing.
		 if (m_COSfx && !m_COSfx.isPlaying)
		 {
			if (m_CORigidbody.angularVelocity.magnitude > 4)
			{
				m_COSfx.Play();
			}	
		 }

		 ++m_nNumRotations;
		 JDAchievements.instance.EvNumTurnedDiploglob(m_nNumRotations);
	}
	
	private bool IsTouchPressed()
	{ 
		if (Input.touchCount > 0)
		{
			return(Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved);
		}
		else
		{
			return(false);
		}
	}

	private bool IsTouchPressedDown()
	{ 		
		if (Input.touchCount > 0)
		{
			return(Input.GetTouch(0).phase == TouchPhase.Began);
		}
		else
		{
			return(false);
		}
	}

	private bool IsTouchUp()
	{ 
		if (Input.touchCount > 0)
		{
			return(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled);
		}
		else
		{
			return(false);
		}
	}

	private Vector3 GetMousePos()
	{
		if (Input.touchCount > 0)
		{
			return((Vector3)Input.GetTouch(0).position);
		}

		return(Vector3.zero);
	}

	public int GetNumTouch()
	{
		return Input.touchCount;
	}

	/// <summary>
	/// Clearing m_bHitt makes a running Spin loop exit on its next step and apply its kick.
	/// </summary>
	public void SetDragEnable(bool bEnable)
	{
		enabled = bEnable;
		if (!enabled)
		{
			m_bHitt = false;
		}
	}
	
	/// <summary>
	/// Runs the touch check even while the component is disabled.
	/// </summary>
	public void ForceUpdate()
	{
		Update();
	}
	#endregion	
}

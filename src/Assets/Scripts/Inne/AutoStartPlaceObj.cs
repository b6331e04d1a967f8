/*
 * On start, hands its own transform once to HelperClass.instance.CalcPosY.
 */
using UnityEngine;

public class AutoStartPlaceObj : MonoBehaviour {
	
	
	void Start () 
	{
		HelperClass.instance.CalcPosY(transform);
	}
	
}

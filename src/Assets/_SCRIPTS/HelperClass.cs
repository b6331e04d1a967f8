/*
 * Provides shared helpers for a Unity scene: accelerometer calibration, nearest and in-range
 * searches among a parent object's children, a depth-based height rule for placing objects on the
 * stage, and wrappers that save and load values through SecurePrefs. The height methods read
 * fields that Awake finishes setting, so they should run after this component has woken. Every
 * Load method deletes its keys after reading, except LoadBooleanFromNoDelete, so each saved value
 * can be read once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic; // For List<>

[AddComponentMenu("Scripts/Inne/HelperClass")]
public class HelperClass : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; a later instance replaces an earlier one after the log message.
	/// </summary>
	public static HelperClass instance = null;

	/// <summary>
	/// Holds one result of GetObjectsInRange: m_fDist is the squared distance, not the plain
	/// distance.
	/// </summary>
	public class CDistPair
	{
		public float m_fDist;
		public GameObject m_GOObj;
		
		public CDistPair(float fDist, GameObject go)
		{
			m_fDist = fDist;
			m_GOObj = go;
		}
	}

	/// <summary>
	/// Orders Monster objects by SplinePos, largest first: with positions 5 and 3, Compare returns
	/// -1, so the monster at 5 sorts ahead.
	/// </summary>
	public class mySortDistClass : IComparer
	{
		public int Compare(object x, object y)
		{
			if (((Monster)x).SplinePos > ((Monster)y).SplinePos)
				return -1;
			else
			if (((Monster)x).SplinePos < ((Monster)y).SplinePos)
				return 1;
			else
				return 0;
		}
	}

	/// <summary>
	/// Height rule inputs: the lowest Y, and the extra Y spread over the full stage depth.
	/// </summary>
	public float TOW_DEF_MIN_Y = 0.1f;
	public float TOW_DEF_MAX_Y = 0.3f;
	public float STAGE_HEIGHT_Y = 10;
	/// <summary>
	/// Kept at half of STAGE_HEIGHT_Y by Awake, so an inspector change to STAGE_HEIGHT_Y only
	/// reaches it on Awake.
	/// </summary>
	float STAGE_HALF_HEIGHT = 5;

	/// <summary>
	/// Builds the rotation from (0,0,-1) to the current reading and inverts it; applying the result
	/// to a later reading turns the calibration pose's direction into (0,0,-1).
	/// </summary>
	public static Quaternion CalibrateAccelerometer()
	{
		Vector3 accelerationSnapshot = iPhoneInput.acceleration;
		Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), accelerationSnapshot);
		return Quaternion.Inverse(rotateQuaternion);
	}
	
	/// <summary>
	/// Rotates a raw reading by the quaternion from CalibrateAccelerometer; the ref parameter is
	/// only read.
	/// </summary>
	public static Vector3 FixAcceleration(Vector3 acceleration, ref Quaternion calibrationQuaternion)
	{
		
		return (calibrationQuaternion * acceleration);
	}

	void Awake()
	{
		if( instance != null )
			Debug.Log( "Error:  Already an instance of a manager.  Should only be one", this );

		instance = this;

		STAGE_HALF_HEIGHT = STAGE_HEIGHT_Y / 2;
	}

	//+----------------------------------------------------------------------------+
	//Returns pointer to closest object ,containing all objects as children
	//+----------------------------------------------------------------------------+
	public GameObject GetClosestObj(GameObject goManager, Vector3 vPos)
	{
		if (goManager.transform.GetChildCount() > 0)
		{
			int nPos = 0;
			// Squared distances give the same order as true distances without a square root; on a
			// tie the lower child index wins, since the loop only replaces on a strictly smaller
			// value.
			float fMinDist = (goManager.transform.GetChild(nPos).position - vPos).sqrMagnitude;
			float fCurDist = 0;

			for (int n = 1; n < goManager.transform.GetChildCount(); n++)
			{
				fCurDist = (goManager.transform.GetChild(n).position - vPos).sqrMagnitude;
				if (fCurDist < fMinDist)
				{
					nPos = n;
					fMinDist = fCurDist;
				}
			}
			return goManager.transform.GetChild(nPos).gameObject;
		}
		return null;
	}

	//+----------------------------------------------------------------------------+
	//Returns a list of objects each with a distance pair to the given point within
	//the range given
	//+----------------------------------------------------------------------------+
	public void GetObjectsInRange(GameObject goManager, ref List<CDistPair> vObjList,
	                              Vector3 vPos, float fRange)
	{
		// The caller's list is emptied first, so it holds only this call's results.
		vObjList.Clear();
		// Squared here so it can be compared with sqrMagnitude; a range of 3 becomes 9.
		fRange *= fRange;

		if (goManager.transform.GetChildCount() > 0)
		{
			float fCheckedDist = 0;
				CDistPair cPair;
				Transform curObj;
				for (int i = 0; i < goManager.transform.GetChildCount(); i++)
				{
					curObj = goManager.transform.GetChild(i);
					fCheckedDist = (curObj.position - vPos).sqrMagnitude ;
					// Strict comparison: a child exactly at the range edge is left out.
					if (fCheckedDist < fRange)
					{
						cPair = new CDistPair(fCheckedDist, curObj.gameObject);
						vObjList.Add(cPair);
					}
				}
		}
	}

	public void CalcPosY(ref Vector3 vPos)
	{
		// With the defaults (min 0.1, spread 0.3, height 10, half 5): z=5 gives y=0.1, z=0 gives
		// 0.1+0.5*0.3=0.25, z=-5 gives 0.4, so objects nearer the bottom edge sit higher.
		vPos.y = TOW_DEF_MIN_Y + ((STAGE_HALF_HEIGHT - vPos.z) / STAGE_HEIGHT_Y) * TOW_DEF_MAX_Y;
	}
	public Vector3 CalcPosY(Vector3 vPos)
	{
		vPos.y = TOW_DEF_MIN_Y + ((STAGE_HALF_HEIGHT - vPos.z) / STAGE_HEIGHT_Y) * TOW_DEF_MAX_Y;
		return vPos;
	}

	public void CalcPosY(Transform lTransform)
	{
		// Transform.position returns a copy, so Y is set on the copy and written back whole.
		Vector3 vPos = lTransform.position;
		vPos.y = TOW_DEF_MIN_Y + ((STAGE_HALF_HEIGHT - lTransform.position.z) / STAGE_HEIGHT_Y) * TOW_DEF_MAX_Y;
		lTransform.position = vPos;
	}
	
	public float GetPosY(Transform lTransform)
	{
		return TOW_DEF_MIN_Y + ((STAGE_HALF_HEIGHT - lTransform.position.z) / STAGE_HEIGHT_Y) * TOW_DEF_MAX_Y;
	}
	
	#region Encryption

	/// <summary>
	/// Stores the three components under the name with an X, Y or Z suffix; LoadVectorFromPrefs
	/// reads the same three keys.
	/// </summary>
	public static void SaveVectorToPrefs(ref Vector3 vVec, string strPrefName)
	{	
		SecurePrefs.SetFloat(strPrefName + "X", vVec.x);
		SecurePrefs.SetFloat(strPrefName + "Y", vVec.y);
		SecurePrefs.SetFloat(strPrefName + "Z", vVec.z);
	}

	public static void SaveVectorToPrefs(Vector3 vVec, string strPrefName)
	{	
		SaveVectorToPrefs(ref vVec, strPrefName);
	}

	/// <summary>
	/// Missing components read as 0; all three keys are removed after reading.
	/// </summary>
	public static void LoadVectorFromPrefs(ref Vector3 vVec, string strPrefName)
	{
		vVec.x = SecurePrefs.GetFloat(strPrefName + "X", 0);
		vVec.y = SecurePrefs.GetFloat(strPrefName + "Y", 0);
		vVec.z = SecurePrefs.GetFloat(strPrefName + "Z", 0);
		SecurePrefs.DeleteKey(strPrefName + "X");
		SecurePrefs.DeleteKey(strPrefName + "Y");
		SecurePrefs.DeleteKey(strPrefName + "Z");
	}
	
	public static void SaveStrToPrefs(string fValue, string strPrefName)
	{	
		SecurePrefs.SetString(strPrefName, fValue);

	}

	public static string LoadStrFromPrefs(string strPrefName)
	{
		// Falls back to the empty default when the key is absent, and the key is deleted either
		// way.
		string strValue = SecurePrefs.GetString(strPrefName, string.Empty);
		SecurePrefs.DeleteKey(strPrefName);
		return (strValue);
	}
	
	public static void SaveFloatToPrefs(float fValue, string strPrefName)
	{	
		SecurePrefs.SetFloat(strPrefName, fValue);
	}

	public static void LoadFloatFromPrefs(ref float fValue, string strPrefName)
	{
		fValue = SecurePrefs.GetFloat(strPrefName, 0);
		SecurePrefs.DeleteKey(strPrefName);
	}

	public static float LoadFloatFromPrefs(string strPrefName)
	{
		float fValue = SecurePrefs.GetFloat(strPrefName, 0);
		SecurePrefs.DeleteKey(strPrefName);
		return (fValue);
	}
	
	public static void SaveIntToPrefs(int nValue, string strPrefName)
	{	
		SecurePrefs.SetInt(strPrefName, nValue);
	}

	public static void LoadIntFromPrefs(ref int nValue, string strPrefName)
	{
		nValue = SecurePrefs.GetInt(strPrefName, 0);
		SecurePrefs.DeleteKey(strPrefName);
	}

	public static int LoadIntFromPrefs(string strPrefName)
	{
		int nValue = SecurePrefs.GetInt(strPrefName, 0);
		SecurePrefs.DeleteKey(strPrefName);
		return (nValue);
	}

	public static void SaveBooleanToPrefs(bool fValue, string strPrefName)
	{	
		// Stored as 1 or 0; on load Convert.ToBoolean treats any nonzero int as true.
		SecurePrefs.SetInt(strPrefName, Convert.ToInt32(fValue));
	}

	public static void LoadBooleanFrom(ref bool fValue, string strPrefName)
	{
		fValue = Convert.ToBoolean(SecurePrefs.GetInt(strPrefName, 0));
		SecurePrefs.DeleteKey(strPrefName);
	}
	
	public static void LoadBooleanFromNoDelete(ref bool fValue, string strPrefName)
	{
		// Same read as LoadBooleanFrom, but the key is kept so it can be read again.
		fValue = Convert.ToBoolean(SecurePrefs.GetInt(strPrefName, 0));
	}
	#endregion
}

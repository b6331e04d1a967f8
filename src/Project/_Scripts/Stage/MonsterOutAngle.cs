/*
 * ForceAndAnge picks a random angle in x and a random force in y from one randomly chosen
 * AngleRange. With no ranges it returns angle 0 and a force between 0.04 and 0.08, which matches
 * AngleRange's default forces.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[AddComponentMenu("Scripts/Stage/MonsterOutAngle")]
public class MonsterOutAngle : MonoBehaviour {

	public AngleRange[] MonsterOutAngles;
	#region Properties
	
	public Vector2 ForceAndAnge
	{
		get
		{
			if(MonsterOutAngles.Length>1)
			{
				// The integer Range excludes its upper bound, so i runs from 0 to Length-1.
				int i = UnityEngine.Random.Range(0,MonsterOutAngles.Length);
				return new Vector2(UnityEngine.Random.Range(MonsterOutAngles[i].StartAngle, MonsterOutAngles[i].EndAngle),
				                   UnityEngine.Random.Range(MonsterOutAngles[i].StartForce, MonsterOutAngles[i].EndForce));
			}
			else
			if(MonsterOutAngles.Length>0)
			{
				return new Vector2(UnityEngine.Random.Range(MonsterOutAngles[0].StartAngle, MonsterOutAngles[0].EndAngle),
				                   UnityEngine.Random.Range(MonsterOutAngles[0].StartForce, MonsterOutAngles[0].EndForce));
			}
			else
			{
				return new Vector2(0,UnityEngine.Random.Range(0.04f, 0.08f));
			}
			
		}
	}
	
	#endregion Properties

}
[System.Serializable]
public class AngleRange
{

	public float StartAngle;
	public float EndAngle;
	public float StartForce = 0.04f;
	public float EndForce = 0.08f;
}

/*
 * Destroys its GameObject once the lifeTime countdown reaches zero; zero or less means it never
 * expires.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Inne/LifeTime")]
public class LifeTime : MonoBehaviour 
{
	public float lifeTime = 0.0f;

	void Update () 
	{
		if (lifeTime>0.0f)
		{
			lifeTime -= Time.deltaTime;
			if (lifeTime<=0.0f)
			{
				Destroy( gameObject );
			}
		}
	}
	
	public void SetLifeTime( float fLifeTime )
	{
		lifeTime = fLifeTime;
	}		
		
}

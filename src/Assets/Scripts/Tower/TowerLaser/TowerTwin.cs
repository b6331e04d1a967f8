using UnityEngine;

// The twin tower: a Tower whose beam (TowerBulletTwin1) starts hitting monsters from the shoot point moved by _OffsetCollider.
[AddComponentMenu("Scripts/Tower/TowerTwin")]
public class TowerTwin : Tower
{
	public Vector3 _OffsetCollider;
}

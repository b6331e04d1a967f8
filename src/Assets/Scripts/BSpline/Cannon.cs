using UnityEngine;

//	The cannon model of a MonsterCannon: what it shows when it shoots a monster.
[AddComponentMenu("Scripts/Inne/Cannon")]
public class Cannon : MonoBehaviour
{
	public GameObject FxShoot;			//	prefab, made a child of the cannon at FxOffsetPos for each shot
	public Vector3 FxOffsetPos;
}

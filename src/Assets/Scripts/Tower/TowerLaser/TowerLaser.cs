/*
 * Laser tower type that adds nothing to the base Tower.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class TowerLaser : Tower
{

}

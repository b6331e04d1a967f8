/*
 * Sends a monster that reaches its path's end onto one of PathsOut, picked at random; RandPath
 * picks the same way.
 */
using UnityEngine;

[AddComponentMenu("Scripts/BSpline/GoToRandPath")]
public class GoToRandPath : MonoBehaviour
{
    public GameObject[] PathsOut;

    public RNS RandPath
    {
        get { return PathsOut[Random.Range(0, PathsOut.Length)].GetComponentInChildren<RNS>(); }
    }

    public void onMonsterReachEndPath(Monster monster)
    {
        // With no paths out, the monster keeps its current path.
        if (PathsOut.Length > 0)
        {
            monster.SetPath(PathsOut[Random.Range(0, PathsOut.Length)], true);
        }
    }
}

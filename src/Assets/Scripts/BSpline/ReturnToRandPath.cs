using UnityEngine;

//	On a path whose start continues backwards into one of PathsIn (MonsterCrasher walks the paths backwards).
[AddComponentMenu("Scripts/BSpline/ReturnToRandPath")]
public class ReturnToRandPath : MonoBehaviour
{
    public GameObject[] PathsIn;

    public RNS RandPath
    {
        get { return PathsIn[Random.Range(0, PathsIn.Length)].GetComponentInChildren<RNS>(); }
    }
}

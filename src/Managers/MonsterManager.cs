/*
 * Keeps each monster in one of three lists: active, dying, or deactivated for reuse. It also
 * answers targeting queries against the active set. CreateMonster reuses a pooled monster when one
 * exists, EvCreateMonster makes it active, and EvMonsterStartDying moves it to the dying list.
 * EvKillMonster or RestartStage pools non-bosses and destroys bosses. UpdateMonsters steps active
 * then dying monsters, while DrawMonsters draws only active ones. Range queries copy each
 * monster's height into the query point and compare squared horizontal distance with the squared
 * sum of range and radius.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/MonsterManager")]
public class MonsterManager : MonoBehaviour {

    /// <summary>
    /// Pairs a monster with a float: its squared horizontal distance in the range queries, zero in
    /// the ray query.
    /// </summary>
    public class CMonsterDistPair
    {
        public float m_fDist;
        public Monster m_COObj;

        public CMonsterDistPair(float fDist, Monster coMonster)
        {
            m_fDist = fDist;
            m_COObj = coMonster;
        }
    }

    /// <summary>
    /// Orders pairs by the monster's SplinePos, highest first, ignoring the stored distance; equal
    /// positions compare as 0, so their relative order after List.Sort is not fixed.
    /// </summary>
    public class mySortDistClass : IComparer<CMonsterDistPair>
    {
        //0 if x == y, < 0 if x < y, > 0 if x > y
        public int Compare(CMonsterDistPair x, CMonsterDistPair y)
        {
            if (x.m_COObj.SplinePos > y.m_COObj.SplinePos)
            {
                return -1;
            }
            if (x.m_COObj.SplinePos < y.m_COObj.SplinePos)
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Orders monsters by Position.y, lowest first.
    /// </summary>
    public class mySortZClass : IComparer<Monster>
    {
        //0 if x == y, < 0 if x < y, > 0 if x > y
        public int Compare(Monster x, Monster y)
        {
            if (x.Position.y < y.Position.y)
            {
                return -1;
            }
            if (x.Position.y > y.Position.y)
            {
                return 1;
            }
            return 0;
        }
    }

    //--------------------------------------------------------------------------------
    //  Instance

    public static MonsterManager instance = null;

    /// <summary>
    /// Set in Start so other code can tell whether this manager's Start has run.
    /// </summary>
    private bool m_bStartFinished = false;

    /// <summary>
    /// Monsters that are updated, drawn and searched by every query.
    /// </summary>
    private List<Monster> m_vMonsterList = new List<Monster>();
    /// <summary>
    /// Deactivated non-boss monsters kept for reuse; CreateMonster takes them from index 0.
    /// </summary>
    private List<Monster> m_vMonsterNotActiveList = new List<Monster>();
    /// <summary>
    /// Monsters between EvMonsterStartDying and EvMonsterEndDying; still updated each step but
    /// neither drawn nor targeted.
    /// </summary>
    private List<Monster> m_vMonsterDyingList = new List<Monster>();

    private mySortDistClass m_SortDist = new mySortDistClass();
    private mySortZClass m_SortZ = new mySortZClass();

    public int NumMonsters { get { return m_vMonsterList.Count; } }
    public bool StartFinished { get { return m_bStartFinished; } }
    public int NumMonstersDying { get { return m_vMonsterDyingList.Count; } }

    void Awake()
    {
        // A second instance only logs; it still replaces the static reference, so the last manager
        // to awaken wins.
        if (MonsterManager.instance != null)
            Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
        MonsterManager.instance = this;
        
        // Removed again in OnDestroy so the static event stops calling a destroyed manager.
        GameStatus.EventGamePaused += EvGamePaused;
    }

    // Use this for initialization
    void Start()
    {
        m_bStartFinished = true;
    }

    private void AddMonster(GameObject goMonster)
    {
        Monster script = goMonster.GetComponent<Monster>();
        AddMonster(script);
    }

    private void AddMonster(Monster coMonster)
    {
        m_vMonsterList.Add(coMonster);
    }

    private void RemoveMonster(GameObject goMonster)
    {
        Monster script = goMonster.GetComponent<Monster>();
        RemoveMonster(script);
    }

    private void RemoveMonster(Monster coMonster)
    {
        // List.Remove drops the first match and does nothing if the monster is absent.
        m_vMonsterList.Remove(coMonster);
    }

    /// <summary>
    /// Strips gems from every active and dying monster, pools non-bosses and destroys bosses,
    /// leaving both lists empty. Iterating backward means RemoveAt never shifts an element that has
    /// not been visited yet.
    /// </summary>
    public void RestartStage()
    {
        for (int i = m_vMonsterList.Count - 1; i >= 0; --i)
        {
            Monster coMonster = m_vMonsterList[i];
            coMonster.RemoveGems();
            if (coMonster.IsBoss == false)
            {
                coMonster.gameObject.SetActiveRecursively(false);
                m_vMonsterNotActiveList.Add(coMonster);
            }
            else
            {
                Object.Destroy(coMonster.gameObject);
            }
            m_vMonsterList.RemoveAt(i);
        }

        // Dying monsters are handled the same way, so none of them keeps getting updates after the
        // restart.
        for (int i = m_vMonsterDyingList.Count - 1; i >= 0; --i)
        {
            Monster coMonster = m_vMonsterDyingList[i];
            coMonster.RemoveGems();
            if (coMonster.IsBoss == false)
            {
                coMonster.gameObject.SetActiveRecursively(false);
                m_vMonsterNotActiveList.Add(coMonster);
            }
            else
            {
                Object.Destroy(coMonster.gameObject);
            }
            m_vMonsterDyingList.RemoveAt(i);
        }
    }

    /// <summary>
    /// Linear scan of squared distances in full 3D, height included unlike the range queries; ties
    /// keep the earlier index. Returns null when no monster is active.
    /// </summary>
    public Monster GetClosestMonster(Vector3 vPos)
    {
        if (m_vMonsterList.Count > 0)
        {
            int nClosestObj = 0;
            Monster monClosestObj = m_vMonsterList[nClosestObj];
            float fsqrDist = (monClosestObj.Position - vPos).sqrMagnitude;

            float fsqrCurrDist = 0.0f;
            for (int i = 1; i < m_vMonsterList.Count; ++i)
            {
                monClosestObj = m_vMonsterList[i];
                fsqrCurrDist = (monClosestObj.Position - vPos).sqrMagnitude;
                if (fsqrCurrDist < fsqrDist)
                {
                    nClosestObj = i;
                    fsqrDist = fsqrCurrDist;
                }
            }
            return m_vMonsterList[nClosestObj];
        }
        return null;
    }

    /// <summary>
    /// Only monsters without gems that have passed the pool qualify. The starting bound 100000 is
    /// compared with squared distance, so a monster farther than about 316 units is never chosen;
    /// null when none qualifies.
    /// </summary>
    public Monster GetClosestMonsterWithoutGem(Vector3 vPos)
    {
        if (m_vMonsterList.Count > 0)
        {
            int nClosestObj = -1;
            float fDist = 100000.0f;
            float fsqrCurrDist = 100000.0f;
            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                Monster monClosestObj = m_vMonsterList[i];
                if (monClosestObj.HasGems == false && monClosestObj.HasPassedPool)
                {
                    fsqrCurrDist = (monClosestObj.Position - vPos).sqrMagnitude;
                    if (fsqrCurrDist < fDist)
                    {
                        nClosestObj = i;
                        fDist = fsqrCurrDist;
                    }
                }
            }

            if (nClosestObj != -1)
            {
                return m_vMonsterList[nClosestObj];
            }
            else
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Refills vObjList with each active monster whose horizontal squared distance is below (fRange
    /// + Radius)^2. Example: range 3 and radius 1 give a limit of 16, so a monster 3.5 away (12.25)
    /// is listed and one 4 away (16) is not.
    /// </summary>
    public void GetMonstersInRange(ref List<CMonsterDistPair> vObjList, Vector3 vPos, float fRange)
    {
        vObjList.Clear();
        if (m_vMonsterList.Count > 0)
        {
            Monster monTargetObj;
            float fdist = 0.0f;

            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                monTargetObj = m_vMonsterList[i];
                // vPos is a copy, so overwriting its height per monster removes the vertical part
                // of the distance without touching the caller's vector.
                vPos.y = monTargetObj.Position.y;
                fdist = (monTargetObj.Position - vPos).sqrMagnitude;
                if (fdist < Mathf.Pow(fRange + monTargetObj.Radius,2))
                {
                    CMonsterDistPair pairObj = new CMonsterDistPair(fdist, monTargetObj);
                    vObjList.Add(pairObj);
                }
            }
        }
    }

    /// <summary>
    /// Among active monsters that pass coTower.CheckTarget and lie in range, returns the one with
    /// the largest SplinePos, or null. The bound starts at -1, so only SplinePos above -1 can win;
    /// on equal SplinePos the earlier monster stays because the test is strictly greater.
    /// </summary>
    public Monster GetMonsterInRangeClosestToEndPath(Vector3 vPos, float fRange, Tower coTower)
    {
        if (m_vMonsterList.Count > 0)
        {
            int nClosestObj = -1;
            float fdist =-1.0f;
            {
                Monster monTargetObj;

                for (int i = 0; i < m_vMonsterList.Count; ++i)
                {
                    monTargetObj = m_vMonsterList[i];
                    vPos.y = monTargetObj.Position.y;
                    // The SplinePos test comes first, so CheckTarget and the distance test only
                    // run for monsters that could replace the current pick.
                    if(monTargetObj.SplinePos > fdist && coTower.CheckTarget(monTargetObj))
                    {
                        if ((monTargetObj.Position - vPos).sqrMagnitude < Mathf.Pow(fRange + monTargetObj.Radius, 2))
                        {
                            fdist = monTargetObj.SplinePos;
                            nClosestObj = i;
                        }
                    }
                }
            }

            if (nClosestObj != -1)
            {
                return m_vMonsterList[nClosestObj];
            }
            else
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Same test as GetMonstersInRange, limited to monsters whose HasPassedPool is false.
    /// </summary>
    public void GetMonstersInRangeNotPaseedHealthpool(ref List<CMonsterDistPair> vObjList, Vector3 vPos, float fRange)
    {
        vObjList.Clear();
        if (m_vMonsterList.Count > 0)
        {
            Monster monTargetObj;
            float fdist = 0.0f;

            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                monTargetObj = m_vMonsterList[i];
                if (monTargetObj.HasPassedPool == false)
                {
                    vPos.y = monTargetObj.Position.y;
                    fdist = (monTargetObj.Position - vPos).sqrMagnitude;
                    if(fdist < Mathf.Pow(fRange + monTargetObj.Radius, 2))
                    {
                        CMonsterDistPair pairObj = new CMonsterDistPair(fdist, monTargetObj);
                        vObjList.Add(pairObj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Performs the same horizontal range test as GetMonstersInRange and fills the list the same
    /// way.
    /// </summary>
    public void GetMonstersInRangePoint(ref List<CMonsterDistPair> vObjList, Vector3 vPos, float fRange)
    {
        vObjList.Clear();
        if (m_vMonsterList.Count > 0)
        {
            Monster monTargetObj;
            float fdist = 0.0f;

            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                monTargetObj = m_vMonsterList[i];
                vPos.y = monTargetObj.Position.y;
                fdist = (monTargetObj.Position - vPos).sqrMagnitude;
                if (fdist < Mathf.Pow(fRange + monTargetObj.Radius, 2))
                {
                    CMonsterDistPair pairObj = new CMonsterDistPair(fdist, monTargetObj);
                    vObjList.Add(pairObj);
                }
            }
        }
    }

    /// <summary>
    /// After the range test the list is ordered with m_SortDist, so it runs from highest SplinePos
    /// to lowest, not by the stored distance.
    /// </summary>
    public void GetMonstersInRangeSorted(ref List<CMonsterDistPair> vObjList, Vector3 vPos, float fRange)
    {
        vObjList.Clear();
        if (m_vMonsterList.Count > 0)
        {
            CMonsterDistPair pairObj;
            float fdist = 0.0f;

            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                Monster monTargetObj = m_vMonsterList[i];
                vPos.y = monTargetObj.Position.y;
                fdist = (monTargetObj.Position - vPos).sqrMagnitude;
                if (fdist < Mathf.Pow(fRange + monTargetObj.Radius, 2))
                {
                    pairObj = new CMonsterDistPair(fdist, monTargetObj);
                    vObjList.Add(pairObj);
                }
            }
        }

        // Lists of zero or one entry need no sorting.
        if (vObjList.Count > 1)
        {
            vObjList.Sort(m_SortDist);
        }
    }

    /// <summary>
    /// Same as the overload above, but only monsters accepted by coTower.CheckTarget are measured
    /// and listed.
    /// </summary>
    public void GetMonstersInRangeSorted(ref List<CMonsterDistPair> vObjList, Vector3 vPos, float fRange, Tower coTower)
    {
        vObjList.Clear();
        if (m_vMonsterList.Count > 0)
        {
            CMonsterDistPair pairObj;
            float fdist = 0.0f;

            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                Monster monTargetObj = m_vMonsterList[i];
                vPos.y = monTargetObj.Position.y;
                if (coTower.CheckTarget(monTargetObj))
                {
                    fdist = (monTargetObj.Position - vPos).sqrMagnitude;
                    if (fdist < Mathf.Pow(fRange + monTargetObj.Radius, 2))
                    {
                        pairObj = new CMonsterDistPair(fdist, monTargetObj);
                        vObjList.Add(pairObj);
                    }
                }
            }
        }

        if (vObjList.Count > 1)
        {
            vObjList.Sort(m_SortDist);
        }
    }

    /// <summary>
    /// Returns true at the first monster that passes CheckTarget and lies in range, without
    /// building a list; false when none does.
    /// </summary>
    public bool IstMonsterInRange(Vector3 vPos, float fRange, Tower coTower)
    {
        if (m_vMonsterList.Count > 0)
        {
            Monster monTargetObj;
            float fdist = 0.0f;
            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                monTargetObj = m_vMonsterList[i];
                if (coTower.CheckTarget(monTargetObj))
                {
                    vPos.y = monTargetObj.Position.y;
                    fdist = (monTargetObj.Position - vPos).sqrMagnitude;
                    if (fdist < Mathf.Pow(fRange + monTargetObj.Radius, 2))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sorts the active list in place by Position.y ascending, which also sets the order in which
    /// DrawMonsters and UpdateMonsters visit monsters.
    /// </summary>
    public void SortMonstersByZ()
    {
        m_vMonsterList.Sort(m_SortZ);
    }

    public void DrawMonsters()
    {
        for (int i = 0; i < m_vMonsterList.Count; ++i)
        {
            m_vMonsterList[i].Draw();
        }
    }

    /// <summary>
    /// Called by LogicManager once per speed-up step; dying monsters still get logic updates after
    /// leaving the active list.
    /// </summary>
    public void UpdateMonsters()
    {
        for (int i = 0; i < m_vMonsterList.Count; ++i)
        {
            m_vMonsterList[i].MyLogicUpdate();
        }

        for (int i = 0; i < m_vMonsterDyingList.Count; ++i)
        {
            m_vMonsterDyingList[i].MyLogicUpdate();
        }
    }

    /// <summary>
    /// Lists each active monster whose circle in the XZ plane touches the segment from vRayStart to
    /// vRayEnd; the stored distance is always 0.
    /// </summary>
    public void GetMonstersRayCollision(ref List<CMonsterDistPair> vObjList, Vector3 vRayStart, Vector3 vRayEnd)
    {
        vObjList.Clear();
        if (m_vMonsterList.Count > 0)
        {
            CMonsterDistPair pairObj;
            Monster monTargetObj;
            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                monTargetObj = m_vMonsterList[i];
                if (CircleLineSegmentIntersection(vRayStart, vRayEnd , monTargetObj.Position, monTargetObj.Radius))
                {
                    pairObj = new CMonsterDistPair(0.0f, monTargetObj);
                    vObjList.Add(pairObj);
                }
            }
        }
    }

    /// <summary>
    /// Tests only the monsters already in vObjList, not the whole active list, and returns true at
    /// the first hit; an empty list gives false and the list is left unchanged.
    /// </summary>
    public bool CheckMonstersRayCollision(ref List<CMonsterDistPair> vObjList, Vector3 vRayStart, Vector3 vRayEnd)
    {
        if (vObjList.Count > 0)
        {
            Monster monTargetObj;
            for (int i = 0; i < vObjList.Count; ++i)
            {
                monTargetObj = vObjList[i].m_COObj;
                if (CircleLineSegmentIntersection(vRayStart, vRayEnd, monTargetObj.Position, monTargetObj.Radius))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Drops the y component so the test runs in the XZ plane against a circle of the monster's
    /// radius.
    /// </summary>
    private bool CircleLineSegmentIntersection(Vector3 P1, Vector3 P2, Vector3 Center, float fRadius)
    {
        Vector2 vp1 = new Vector2(P1.x, P1.z);
        Vector2 vp2 = new Vector2(P2.x, P2.z);
        Vector2 c = new Vector2(Center.x, Center.z);
        return IntersectCircleSegment(c, fRadius, vp1, vp2);
    }

    bool IntersectCircleSegment(Vector2 c, float r, Vector2 p1, Vector2 p2)
    {
        // Given a center of a circle, a radius and two edges of a segment
        // find out if they intersect or not
        Vector2 m, q;
        float v, d;
        q = p2 - p1;  // segment start to end
        m = c - p1;  // Circle center to segment start
        // Project the vector M onto the segment vector
        // v gives us how far up the segment the perpendicular is
        v = Vector2.Dot(m, q) / Vector2.Dot(q, q);
        // Clam the position to be within the segment
        if (v < 0.0f)
            v = 0.0f;
        // Clamping measures points beyond either end to that endpoint instead of to the infinite
        // line.
        if (v > 1.0f)
            v = 1.0f;
        Vector2 z = p1 + v * q;
        Vector2 closep = c - z;
        d = Vector2.Dot(closep, closep);  //squared distance between closest point and circle center
        //Return the comparison.. d <= r * r
        return (d <= r * r);
    }

    /// <summary>
    /// Returns the point of segment A–B nearest vCenter, clamped to the endpoints; a zero-length
    /// segment logs an error and returns Vector2.zero.
    /// </summary>
    private Vector2 ClosestPoint(Vector2 vPosA, Vector2 vPosB, Vector2 vCenter)
    {
        Vector2 vSegmentAux = vPosB - vPosA;
        Vector2 vCenterAux = vCenter - vPosA;

        if (vSegmentAux.magnitude <= 0)
        {
            Debug.LogError("Invalid segment length");
            return Vector2.zero;
        }

        // The direction is held in a Vector3 and converted back to Vector2 implicitly by the dot
        // product and the assignment below.
        Vector3 vSegmentNormalized = vSegmentAux / vSegmentAux.magnitude;

        float fDistLine = Vector2.Dot(vCenterAux, vSegmentNormalized);

        if (fDistLine <= 0.0f)
        {
            return vPosA;
        }
        if (fDistLine >= vSegmentAux.magnitude)
        {
            return vPosB;
        }

        Vector2 v = vSegmentNormalized * fDistLine;
        Vector2 vPointClosestPoint = v + vPosA;
        return vPointClosestPoint;
    }

    /// <summary>
    /// Stores the active count and then each active monster under an indexed key; dying and pooled
    /// monsters are not saved. Load reads the same keys back.
    /// </summary>
    public void SaveGame()
    {
        SecurePrefs.SetInt("NumOfMonsters", m_vMonsterList.Count);

        for (int i = 0; i < m_vMonsterList.Count; ++i)
        {
            m_vMonsterList[i].Save("ActiveMoster" + i);
        }
    }

    public void Load()
    {
        // The count key is deleted once read, so a second Load without a new SaveGame restores
        // nothing.
        int nNumOfMonsters = SecurePrefs.GetInt("NumOfMonsters", 0);
        SecurePrefs.DeleteKey("NumOfMonsters");

        for (int i = 0; i < nNumOfMonsters; ++i)
        {
            // Each saved record names its parent object, whose Wave component rebuilds the
            // monster; rebuilt monsters are appended to any already active.
            Monster.PrivateData loadData = JellyPrefs.LoadObject("ActiveMoster" + i, typeof(Monster.PrivateData)) as Monster.PrivateData;
            Wave coWave = GameObject.Find(loadData.m_strParentName).GetComponent<Wave>();
            m_vMonsterList.Add(coWave.CreateMonsterAndLoadData(loadData, "ActiveMoster" + i));
        }
    }

    /// <summary>
    /// Forwards pause and unpause only to active monsters.
    /// </summary>
    void EvGamePaused(bool bPaused)
    {
        if(bPaused)
        {
            for(int i = 0; i < m_vMonsterList.Count; ++i)
            {
                m_vMonsterList[i].EvPauseEnabled();
            }
        }
        else
        {
            for (int i = 0; i < m_vMonsterList.Count; ++i)
            {
                m_vMonsterList[i].EvPauseDisabled();
            }
        }
    }

    public void EvPowerupSlow(float fSlowTime, float fSlowValue)
    {
        for (int i = 0; i < m_vMonsterList.Count; ++i)
        {
            m_vMonsterList[i].EvStayInSlowCloud(fSlowTime,fSlowValue);
        }

        // Reports how many monsters the slow reached.
        JDAchievements.instance.EvPowerupSlow(m_vMonsterList.Count);
    }

    public void EvCreateMonster(Monster coMonster)
    {
        AddMonster(coMonster);
    }

    /// <summary>
    /// Takes the monster out of the active list and strips its gems, then pools a non-boss or
    /// destroys a boss. The dying list is not touched.
    /// </summary>
    public void EvKillMonster(Monster coMonster)
    {
        RemoveMonster(coMonster);
        coMonster.RemoveGems();
        if (coMonster.IsBoss == false)
        {
            coMonster.gameObject.SetActiveRecursively(false);
            m_vMonsterNotActiveList.Add(coMonster);
        }
        else
        {
            Object.Destroy(coMonster.gameObject);
        }
    }

    public void EvEndGame()
    {
        for (int i = 0; i < m_vMonsterList.Count; ++i)
        {
            m_vMonsterList[i].EvEndGame();
        }
    }

    /// <summary>
    /// The monster leaves drawing and every query but keeps getting UpdateMonsters calls until
    /// EvMonsterEndDying.
    /// </summary>
    public void EvMonsterStartDying(Monster coMonster)
    {
        RemoveMonster(coMonster);
        m_vMonsterDyingList.Add(coMonster);
    }

    public void EvMonsterEndDying(Monster coMonster)
    {
        m_vMonsterDyingList.Remove(coMonster);
    }

    public void EvEarthquake(float fPower)
    {
        // Iterating backward keeps the loop correct if a hit removes the monster from the active
        // list during the call.
        for (int i = m_vMonsterList.Count - 1; i >= 0; --i)
        {
            m_vMonsterList[i].Hit(fPower);
        }
    }

    public Monster GetRandMonster()
    {
        if (m_vMonsterList.Count > 0)
        {
            // Random.Range with int arguments excludes the maximum, so the index runs from 0 to
            // Count-1.
            return m_vMonsterList[Random.Range(0, m_vMonsterList.Count)];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Reuses the first pooled monster when there is one: it is moved to vPos and rot, given the
    /// prefab's scale and reset from the prefab's Monster and ScaleObjFromZero components.
    /// Otherwise the prefab is instantiated. The result is not added to the active list here;
    /// EvCreateMonster does that.
    /// </summary>
    public Monster CreateMonster(GameObject GOMonster, Vector3 vPos, Quaternion rot)
    {
        Monster coNewMonster = null;
        if (m_vMonsterNotActiveList.Count > 0)
        {
            coNewMonster = m_vMonsterNotActiveList[0];
            m_vMonsterNotActiveList.RemoveAt(0);
            coNewMonster.gameObject.SetActiveRecursively(true);
            coNewMonster.transform.position = vPos;
            coNewMonster.transform.rotation = rot;
            coNewMonster.transform.localScale = GOMonster.transform.localScale;
            coNewMonster.ResetData(GOMonster.GetComponent<Monster>(),GOMonster.GetComponent<ScaleObjFromZero>());
        }
        else
        {
            coNewMonster = ((GameObject)Instantiate(GOMonster, vPos, rot)).GetComponent<Monster>();
        }
        return coNewMonster;
    }

    void OnDestroy()
    {
        GameStatus.EventGamePaused -= EvGamePaused;
    }
}

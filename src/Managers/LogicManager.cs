/*
 * Runs the game logic once per speed-up step each frame, then draws once. Each step updates
 * monsters and raises the update and late-update events. The speed-up setter only records a
 * target; Update applies it to Time.timeScale. A restart request is carried out in LateUpdate,
 * after that frame's logic.
 */
using UnityEngine;

public class LogicManager : MonoBehaviour
{
    public delegate void delegateVoid();
    public static delegateVoid EventLogicUpdate;
    public static delegateVoid EventLogicLateUpdate;
    public static delegateVoid EventLogicDraw;
    private static float m_fDeltaTime = 0.033f;
    private static int m_nSpeedUp = 1;
    private static int m_nDestSpeedUp = 1;
    private static bool m_bRestartStage = false;
    public static int nCurrentIteration = 0;

    public static float deltaTime
    {
        get { return m_fDeltaTime; }
    }

    public static int speedUp
    {
        set { m_nDestSpeedUp = value; }
        get { return m_nSpeedUp; }
    }

    public static bool RestartStage
    {
        set { m_bRestartStage = value; }
        get { return m_bRestartStage; }
    }

    void Awake()
    {
        m_fDeltaTime = Time.deltaTime;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (m_nSpeedUp == m_nDestSpeedUp)
        {
            // Time.deltaTime already includes timeScale, so dividing by the speed-up gives each
            // step one real frame: at speed 2 a 0.033 s frame reads 0.066, split into two 0.033
            // steps.
            m_fDeltaTime = Time.deltaTime / m_nSpeedUp;
        }
        else
        {
            // The new timeScale only shows in the next frame's delta, so this frame still divides
            // by the old speed before switching.
            Time.timeScale = m_nDestSpeedUp;
            m_fDeltaTime = Time.deltaTime / m_nSpeedUp;
            m_nSpeedUp = m_nDestSpeedUp;
        }

        nCurrentIteration = 0;
        for (int i = 0; i < m_nSpeedUp; ++i)
        {
            MonsterManager.instance.UpdateMonsters();
            if (EventLogicUpdate != null)
            {
                EventLogicUpdate();
            }
            if (EventLogicLateUpdate != null)
            {
                EventLogicLateUpdate();
            }
            nCurrentIteration++;
        }

        MonsterManager.instance.DrawMonsters();
        if (EventLogicDraw != null)
        {
            EventLogicDraw();
        }
    }

    void LateUpdate()
    {
        if (m_bRestartStage)
        {
            m_bRestartStage = false;
            
            Level.instance.EvRestartStage();
        }
    }
}

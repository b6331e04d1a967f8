/*
 * Tesla bolt that deals its damage once, when it is fired, then only draws a stretched, animated
 * sprite between tower and target until its lifetime runs out. The sprite set is picked by
 * distance: MaxRange is split evenly across the entries of _BulletSprites, and the nearest band
 * chooses the entry. InitBullet works out the midpoint, angle and length of the bolt. UpdateMoving
 * counts down the lifetime and cycles frames. DrawLogic, hooked into LogicManager's draw event for
 * the object's whole life, renders it with opacity falling from 1 to 0.
 */
using UnityEngine;

// ID sprite'ow do wykorzystania
[AddComponentMenu("Scripts/Tower/TowerBulletLaser")]
public class TowerBulletTesla : TowerBulletBase
{
    [System.Serializable]
    public class BulletSpriteData
    {
        public int      _SpriteID;              // ID sprite'a w SM
        public int      _NumFrames = 1;         // Ilosc animacji do odtworzenia
        /// <summary>
        /// Time each frame is shown: a frame advances once the accumulated time reaches this value,
        /// so larger values animate more slowly.
        /// </summary>
        public float    _AnimationSpeed = 5f;   // Szybkosc animacji
        public float    _ScaleH = 1;            // Wysokosc sprite'a

    }

    // Zakres pocisku [0, 50, 100, 150... ]
    public float _MaxRange = 1f;
    public float _LifeTime = 1f;

    // Dostepne animacje
    public BulletSpriteData[] _BulletSprites;

    // Zmienne
    private Vector3 m_vPos = new Vector3();
    private float m_fMaxDeltaRange = 1f;                                    // Delta zakresu pomiedzy sprite'ami
    private float m_fAngle = 0;                                             // Obrot sprite'a
    /// <summary>
    /// Lifetime remaining; InitBullet resets it to _LifeTime.
    /// </summary>
    private float m_fTimer = 10f;                                           // Timer do odpalenia pocisku
    private int m_nRangeIndex = 0;
    private Vector3 m_vScale = Vector3.one;
    private int m_nCurrentAnim = 0;
    private float m_fAnimTimer = 0;
    private float m_fOffsetXWeapon = 0f;

    public override void Awake()
    {
        base.Awake();

        if (_BulletSprites.Length > 0)
        {
            // Oblicz deltê pomiêdzy kolejnymi sprite'ami wybuchu
            m_fMaxDeltaRange = _MaxRange / _BulletSprites.Length;   
        }
        else
            Debug.LogError("Nie ustawiono ID sprite'ow w skrypcie TowerBulletTesla");

        // Unsubscribed in OnDestroy, so the draw handler never runs after destruction.
        LogicManager.EventLogicDraw += DrawLogic;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        LogicManager.EventLogicDraw -= DrawLogic;
    }
    #region Pociski

    // Update podczas animacji lotu
    public override void UpdateMoving()
    {
        m_fTimer -= LogicManager.deltaTime;

        if (m_fTimer > 0)
        {
            
            m_fAnimTimer += LogicManager.deltaTime;
            if (m_fAnimTimer >= _BulletSprites[m_nRangeIndex]._AnimationSpeed)
            {
                m_fAnimTimer = 0;
                m_nCurrentAnim++;

                // Frames wrap, so with _NumFrames 4 the sequence is 0, 1, 2, 3, 0.
                if (m_nCurrentAnim >= _BulletSprites[m_nRangeIndex]._NumFrames)
                    m_nCurrentAnim = 0;
            }
            
        }
        else
            EvDestroy();
    }

    // Rysowanie
    public void DrawLogic()
    {
        if (m_eBulletState == EBulletState.STATE_MOVING)
            BulletsSpriteManager.instance.DrawSpriteTRS(m_vPos, m_fAngle, ref m_vScale, m_fTimer / _LifeTime, _BulletSprites[m_nRangeIndex]._SpriteID + m_nCurrentAnim);
    }

    #endregion
    #region InitBullet

    // --------------------------------------------------------------------------------
    // Inicjalizuje pocisk
    // --------------------------------------------------------------------------------
    public override float InitBullet(TowerWeapon weapon, Monster monster, Tower tower)
    {
        
        // Damage is applied here, before any visuals are set up. If the Tesla hit kills the
        // monster, the tower is credited with the kill.
        if (monster && monster.EvHitByTesla(tower.COCurrentWeapon.WeaponMaxPower))
            tower.EvKillMonster(monster);

        // A missing or destroyed monster ends the bullet at once and reports a distance of 0.
        if (!monster)
        {
            EvDestroy();
            return 0.0f;
        }
        return InitBullet(weapon, monster.Position, tower);
    }

    // --------------------------------------------------------------------------------
    // Inicjalizuje pocisk
    // -------------------------------------------------------------------------------
    public override float InitBullet(TowerWeapon weapon, Vector3 target, Tower tower)
    {
        m_fTimer = _LifeTime;
        m_COParentTower = tower;
        m_vDestPos = target;

        m_vStartPos = tower.transform.position + weapon.ShootOffset;
        // The x shift is 0 unless m_fOffsetXWeapon is changed.
        m_vStartPos.x += m_fOffsetXWeapon;

        m_vDir = m_vDestPos - m_vStartPos;

        // Ustalamy zakres
        float distance = m_vDir.magnitude;
        // Distance picks the sprite band. With bands of 50, a distance of 120 gives 2.4, which
        // rounds to 2, and 20 rounds to 0. Clamping keeps targets beyond _MaxRange on the last
        // set.
        m_nRangeIndex = Mathf.RoundToInt(distance / m_fMaxDeltaRange);
        m_nRangeIndex = Mathf.Clamp(m_nRangeIndex, 0, _BulletSprites.Length - 1);


        // Oblicz kat obrotu wybuchu
        m_vDir.Normalize();
        // Halving the direction lets the start point plus this vector land on the midpoint, where
        // the sprite is centred.
        m_vDir *= distance / 2;
        
        m_fAngle = Vector3.Angle(Vector3.right, m_vDir);

        // Vector3.Angle is unsigned, so bolts pointing toward positive z get a negative angle to
        // tell the two sides of the x axis apart.
        if (Vector3.Angle(Vector3.forward, m_vDir) < 90)
            m_fAngle = -m_fAngle;

        m_vPos = m_vStartPos + m_vDir;
        m_vScale.z = _BulletSprites[m_nRangeIndex]._ScaleH;
        // The sprite's width is stretched to the full distance, so it spans from start to target.
        m_vScale.x = distance;

        // A random starting frame keeps bolts fired together from animating in step.
        m_nCurrentAnim = Random.Range(0, _BulletSprites[m_nRangeIndex]._NumFrames);

        return distance;
    }

    #endregion

    void OnDrawGizmos()
    {
    }
}

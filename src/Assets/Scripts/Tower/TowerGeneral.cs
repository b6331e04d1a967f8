/*
 * General tower that never attacks and instead marks nearby towers as influenced by it. Its
 * construction is shown as a looping animation that steps a texture offset by a quarter per loop.
 * When the offset reaches 1, it calls EvMetGeneral on every tower within Range plus 0.1, registers
 * itself with TowerManager and becomes active. An upgrade first removes its mark from the towers
 * in range, rebuilds the model and weapon for the new level, then marks towers again. Selling
 * removes the mark and unregisters it before the base sale runs, so marks never outlive the
 * general.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Tower/TowerGeneral")]
public class TowerGeneral : Tower
{
    /// <summary>
    /// Added to Range for every in-range query in this class except the re-marking after an
    /// upgrade, which uses half the weapon range plus this value.
    /// </summary>
    const float m_fExtraRange = 0.1f;   // przedluza zasieg generala o 0.1 zeby wykrywal wieze znajdujace sie naprzeciwko niego 
    int m_nNumTowersInfluence = 0;

    public int NumTowersInfluence
    {
        get
        {
            return m_nNumTowersInfluence;
        }
        set
        {
            m_nNumTowersInfluence = value;
            // Every assignment reports the new count to achievements, including assignments that
            // leave the value unchanged.
            JDAchievements.instance.EvTowerMetGeneral(m_nNumTowersInfluence);
        }
    }

    public  float RangeWithExtra
    {
        get
        {
            // With Range 2, this returns 2.1.
            return Range + m_fExtraRange;
        }
    }

    #region Update

    // Metoda używana przez unity'ego w momencie uruchomienia obiektu
    public override void Awake()
    {
        base.Awake();
        m_COTransform = transform;
        // Generals never fire, so shooting is switched off from the start.
        EnableShoot = false;
    }
    #region Stany

    // update podczas aktywnosci wiezyczki
    protected override void UpdateStateActive()
    {
        // generaly nie atakuja
    }

    #endregion
    #region Drag

    // wykonywana podczas opuszczenia obiektu w polu
    public override void OnDropTower(bool bTakeTowerCost)
    {
        base.OnDropTower(bTakeTowerCost);
    }

    #endregion
    #region Metody
    protected override void UpdateStateUnderConstraction()
    {
        if(!IsDraging && Level.instance.StageState == Level.EGameState.MODE_NORMAL)
        {
            // Construction only advances while the tower is not being dragged and the stage is in
            // normal play, so pausing or dragging freezes it.
            m_AnimUnderConstraction["idle"].time += LogicManager.deltaTime * _AnimSpeedUnderConstraction;
            if (m_AnimUnderConstraction["idle"].normalizedTime >= 1)
            {
                // Each full loop of the idle animation advances the texture offset by a quarter.
                // Starting from 0, three loops show frames at 0.25, 0.5 and 0.75, and the fourth
                // reaches 1 and finishes construction.
                m_PrivateData.m_vOffsetUnderConstraction.x += 0.25f;

                if (m_PrivateData.m_vOffsetUnderConstraction.x < 1f)
                {
                    m_COMaterialBorn.SetTextureOffset("_MainTex", m_PrivateData.m_vOffsetUnderConstraction);

                    // Rewinding restarts the loop so the next quarter step happens after another
                    // full animation cycle.
                    m_AnimUnderConstraction.Rewind("idle");
                }
                else
                {
                    // dodaje metke do wiez w poblizu ataku
                    List<Tower> coTowers = TowerManager.instance.GetTowersInRange(m_COTransform.position, Range + m_fExtraRange);
                    // Towers are marked before AddGeneral, so the mark exists by the time the
                    // general is registered.
                    for(int i=0;i<coTowers.Count;i++)
                        coTowers[i].EvMetGeneral(this);
                    TowerManager.instance.AddGeneral(this);
                    

                    FxManager.instance.EmitFx(_FxUnderConstraction, m_COTransform.position);

                    InitAnimUnderConstraction(false);
                    // Switching to active stops this construction update; UpdateStateActive then
                    // does nothing for a general.
                    m_PrivateData.m_eTowerState = ETowerState.TOWER_ACTIVE;
                    m_COTowerRangeRed.Visible = false;
                    m_COTowerRange.FadeInOut();
                    // włacza postrzał
                    m_COTowerAnim.onShoot();

                    for (int i = 0; i < m_COTowerAnim._FiringBar.Length; i++)
                    {
                        m_COTowerAnim._FiringBar[i].SetActive(true, m_COCurrentWeapon);
                    }

                    SoundManager.instance.PlaySound(SoundManager.ESoundID.GENERAL_BORN);
                }

            }
        }
    }

    // metoda wywolywana podczas multijednostek
    public override bool UpgradeTower(bool bEmitFx)
    {
        // Only an active, upgradeable tower that is not already upgrading is changed; in every
        // other case nothing happens and false is returned.
        if (IsActive && IsUpgradeable && !IsUpgrading)
        {
            List<Tower> coTowers = TowerManager.instance.GetTowersInRange(m_COTransform.position, Range + m_fExtraRange);
            // Marks are removed with the old range before the weapon changes, because afterwards
            // Range may describe the new level and could miss towers marked at the old size.
            for (int i = 0; i < coTowers.Count; i++)
                coTowers[i].EvRemoveGeneral(this);

            // Removing the marks resets this inherited counter, which the base class appears to
            // use for generals affecting this tower.
            m_nNumMetGenerals = 0;

            // The upgrade level is raised before the arrays below are indexed, so entries at the
            // new level must exist in Tower_Vectors, Tower_Weapon, TowerCost and
            // m_tMonstersKillToupgrade.
            m_PrivateData.m_nTowerUpgrade++;

            for (int i = 0; i < m_COTowerAnim._FiringBar.Length; i++)
                m_COTowerAnim._FiringBar[i].OnDestroy();
            Destroy(m_GOTower);
            m_GOTower = Instantiate(Tower_Vectors[m_PrivateData.m_nTowerUpgrade], m_COTransform.position, Tower_Vectors[m_PrivateData.m_nTowerUpgrade].transform.rotation) as GameObject;
            m_GOTower.transform.parent = m_COTransform;
            // The animation reference must be refetched from the new model, since the old one was
            // destroyed with m_GOTower.
            m_COTowerAnim = m_GOTower.GetComponentInChildren<TowerAnimation>();

            Destroy(m_GOCurrentWeapon);
            m_GOCurrentWeapon = Instantiate(Tower_Weapon[m_PrivateData.m_nTowerUpgrade], m_COTransform.position, Quaternion.identity) as GameObject;
            m_GOCurrentWeapon.transform.parent = m_COTransform;
            m_COCurrentWeapon = m_GOCurrentWeapon.GetComponent<TowerWeapon>();

            // The range indicator takes its diameter from the new weapon.
            m_COTowerRange.Srednica = m_COCurrentWeapon.WeaponRange;

            m_COTowerAnim.onUpgrade();

            if (bEmitFx)
            {
                EmitFXUpgrade();
            }

            // Total cost accumulates each level's price, for example 100 then 150 gives 250.
            m_PrivateData.m_nTotalCost += TowerCost[m_PrivateData.m_nTowerUpgrade];
            m_PrivateData.m_nMonstersKillToUpgrade = m_tMonstersKillToupgrade[m_PrivateData.m_nTowerUpgrade];
            // Re-marking uses half the new weapon range plus the extra margin; with WeaponRange 4
            // that is a radius of 2.1.
            coTowers = TowerManager.instance.GetTowersInRange(m_COTransform.position, m_COCurrentWeapon.WeaponRange / 2f + m_fExtraRange);
            for (int i = 0; i < coTowers.Count; i++)
                coTowers[i].EvMetGeneral(this);

            if (_DelegateTowerUpgrade != null)
                _DelegateTowerUpgrade();

            // dodaje FiringBar
            for (int i = 0; i < m_COTowerAnim._FiringBar.Length; i++)
            {
                // Bars on the new model are initialised before being enabled with the new weapon.
                m_COTowerAnim._FiringBar[i].Init();
                m_COTowerAnim._FiringBar[i].SetActive(true, m_COCurrentWeapon);
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    // Awakuje twr w ktorym atakuje main
    public override void Shoot()
    {
        // Clearing both ready flags consumes the shot without creating any bullet.
        m_COTowerRange.ReadyToShoot = false;
        m_COCurrentWeapon.ReadyToShoot = false;
    }

    #endregion
    #region GameState

    // metoda wykonywana podczas stworzenia pokemona
    public override void GameStatusTowerSleep()
    {

    }

    // metoda wykonywana podczas wczytywania mapy
    public override void GameStatusTowerWakeUp()
    {

    }

    #endregion
    #region Delegaty

    // kupowanie upgrada
    public override void BuyUpgrade()
    {
        base.BuyUpgrade();
        
    }

    // sprzedaz
    public override void SellTower()
    {
        // Marks are removed and the general unregistered before base.SellTower runs.
        List<Tower> coTowers = TowerManager.instance.GetTowersInRange(m_COTransform.position, Range + m_fExtraRange);
        for (int i = 0; i < coTowers.Count; i++)
            coTowers[i].EvRemoveGeneral(this);
       

        TowerManager.instance.RemoveGeneral(this);

        base.SellTower();
    }

    public override void EvMetGeneral(TowerGeneral coGeneral)
    {
    }
    public override void EvRemoveGeneral(TowerGeneral coGeneral)
    {
    }
    #endregion
    #endregion


}

/*
 * Runs one placeable defence tower through its whole life: dragging it onto a tower place, a timed
 * construction animation, shooting, levelling up, being boosted by generals, and being sold, saved
 * or loaded. LogicManager's update event drives LogicUpdate, which dispatches on the state kept in
 * PrivateData (under construction, active, upgrading). Upgrades happen in two ways: EvKillMonster
 * counts kills down to zero, or BuyUpgrade starts a timed upgrade. Both end in UpgradeTower, which
 * rebuilds the tower visual and weapon for the new level and then re-applies every general's
 * multipliers. The nested FiringBar class animates a sprite-sheet reload bar from the weapon's
 * shot timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Defend goal (city) tower
/// </summary>
[AddComponentMenu("Scripts/Tower/Tower")]
public class Tower : MonoBehaviour 
{
	///////////////////////config

	//upgrity wiezyczek (4 poziom jest ostaniem poziomem)
	protected const int m_nMaxTowerUpgrade = 3;

	//wspolczynnik skali dodawany kazdego nastepnego upgradu
	public float ExtraUpgradeScale = 0.1f;

	/// <summary>
	/// The range shown once the tower stands on a free tower place; it is also the range used for
	/// target queries and general boosts.
	/// </summary>
	public TowerRange _TowerRangeActive;
	/// <summary>
	/// The red range shown while the tower is dragged over no place or over an occupied one.
	/// OnDropTower deactivates it for good.
	/// </summary>
	public TowerRange _TowerRangeNotActive;				//jezeli wiezyczka nie bedzie dodana to mamy taki mesh

	//------------------------------------koszt i bron dla poziomow upgradow(level0 - level1, level1 - level2, level2-level3)	
	public SoundManager.ESoundID SfxDrop = SoundManager.ESoundID.TOWER_DROP;
	//clasa dzwieku dla typu wiezyczki
	public SoundManager.ESoundID SfxShoot = SoundManager.ESoundID.TOWER_SHOOT_RED_SLOW; 
    public SoundManager.ESoundID _SfxUpgrade = SoundManager.ESoundID.TOWER_UPGRADE;
    public ETowerType m_eTowerType = ETowerType.TOWER_RED;

    /// <summary>
    /// Price per level, indexed by m_nTowerUpgrade (0 to 3). Index 0 is the build price and index n
    /// is the price of going from level n-1 to n. Awake logs an error if this or Tower_Weapon has
    /// fewer than four entries.
    /// </summary>
    public int[] TowerCost = new int[m_nMaxTowerUpgrade + 1];
    /// <summary>
    /// Kills needed at each level before an automatic upgrade. The entry for level 3 is only used
    /// as the divisor in MonstersPercentToUpgrade, because EvKillMonster stops counting at the top
    /// level.
    /// </summary>
    protected int[] m_tMonstersKillToupgrade = new int[m_nMaxTowerUpgrade + 1] { 15, 30, 50, 99 };

    /// <summary>
    /// Weapon prefab per level. UpgradeTower destroys the current weapon and instantiates the next
    /// entry, so any stat multiplied in by generals is lost and must be re-applied.
    /// </summary>
    public GameObject[] Tower_Weapon = new GameObject[m_nMaxTowerUpgrade + 1];
    public FxManager.EFxId _FxUnderConstraction = FxManager.EFxId.FX_UNDERCONSTRACTION_RED;
	/// <summary>
	/// Visual tower prefab per level. It is instantiated as a child and holds the TowerAnimation,
	/// which InitStart and UpgradeTower fetch with GetComponentInChildren.
	/// </summary>
	public GameObject[] Tower_Vectors	= new GameObject[m_nMaxTowerUpgrade + 1];
	/// <summary>
	/// Optional prefab shown during construction. When it is null, InitAnimUnderConstraction makes
	/// the tower active at once.
	/// </summary>
	public GameObject	_ObjUnderConstraction;
	/// <summary>
	/// Medal prefab shown while at least one general boosts this tower. It is instantiated lazily
	/// in EvMetGeneral.
	/// </summary>
	public GameObject	_Order;

	/// <summary>
	/// Delay between Shoot being called and the bullet actually being spawned by UpdateStateActive.
	/// </summary>
	public float _WaitTimeToCreateBullet = 0.5f;
	public float _WaitTimeToCreateShootFx = 0.5f;
	public float _AnimSpeedUnderConstraction = 1.0f;
	public float _UpgradeTime = 1.0f;
	public bool _DrawGizmos;

	public delegate void DelegateTowerUpgrade();
	/// <summary>
	/// Per-instance callback run near the end of each successful UpgradeTower. It is separate from
	/// the static EventTowerUpgrade.
	/// </summary>
	public DelegateTowerUpgrade _DelegateTowerUpgrade;

	public delegate void delegateTower(Tower coTower);

	//general overwhelmes the tower
	public Vector3[] _OrderLocalPos = new Vector3[4];
	/// <summary>
	/// Count of general boosts currently applied to the weapon. UpgradeTower resets it to zero
	/// before re-applying each general, and EvRemoveGeneral only undoes a boost while it is above
	/// zero.
	/// </summary>
	protected int m_nNumMetGenerals = 0;
	protected Component[] m_FxUpgrade;

    /// <summary>
    /// The tower place picked while dragging: the nearest one whose trigger overlaps the tower.
    /// m_COClosestTowerPlace is its TowerPlace component and is always set together with it.
    /// </summary>
    protected GameObject m_GOClosestTowerPlace;
    protected TowerPlace m_COClosestTowerPlace;
    protected TowerPlace m_COTowerPlaceBeforeMove;
    protected GameObject m_GOTower;
    protected TowerRange m_COTowerRange;
    protected TowerRange m_COTowerRangeRed;
    protected GameObject m_GOCurrentWeapon;
    protected TowerWeapon m_COCurrentWeapon;
    protected TowerAnimation m_COTowerAnim;
    /// <summary>
    /// m_GOUnderConstraction, m_AnimUnderConstraction, m_SkmUnderConstraction and m_COMaterialBorn
    /// are filled only by InitAnimUnderConstraction(true). The material is a per-renderer instance,
    /// which EvDestroyed destroys.
    /// </summary>
    protected GameObject m_GOFXUnderConstraction;
    protected GameObject m_GOUnderConstraction;
    protected Animation m_AnimUnderConstraction;
    protected SkinnedMeshRenderer m_SkmUnderConstraction;
    protected Material m_COMaterialBorn;
    protected Transform m_COTransform;

    //te variable sa do ukladania stanu wiezyczki i dla sav
    protected bool m_bTowerLoaded = false;
    /// <summary>
    /// Set by BuyUpgrade so that only a paid upgrade, not one earned by kills or replayed on load,
    /// reports to JDAchievements.
    /// </summary>
    protected bool m_bUpgradeWasBought;
    /// <summary>
    /// Generals that have boosted this tower. Duplicates are never added, but destroyed generals
    /// can remain as null entries until UpgradeTower removes them.
    /// </summary>
    protected List<TowerGeneral> m_vMetGenerals = new List<TowerGeneral>();
    /// <summary>
    /// Saveable tower state. Save writes this whole object through JellyPrefs, and Load swaps it
    /// in, so every field here survives a save.
    /// </summary>
    public class PrivateData
    {
        public bool m_bIsDraging = false;
        public int m_nTowerUpgrade = 0;
        public int m_nMonstersKilled = 0;
        /// <summary>
        /// Kills still missing for the next automatic upgrade. It counts down from
        /// m_tMonstersKillToupgrade[level] and is reloaded after each upgrade.
        /// </summary>
        public int m_nMonstersKillToUpgrade = 0;
        public int m_nTotalCost = 0;
        public int m_nTowerID = 0;
        public float m_fTimeToShoot = 0;
        /// <summary>
        /// Upgrade timer in seconds. BuyUpgrade seeds it and UpdateUnderUpgrade raises it until it
        /// reaches _UpgradeTime.
        /// </summary>
        public float m_fTimeToUpgrade = 0.0f;
        public string m_strPrefabName;
        public string m_strClosestPlaceName;
        public Vector3 m_vPosition;
        /// <summary>
        /// UV offset into the construction texture sheet. x advances by a quarter per animation
        /// pass and y picks the row for the tower colour.
        /// </summary>
        public Vector2 m_vOffsetUnderConstraction = new Vector2();
        /// <summary>
        /// New towers start under construction. IsActive is false only in this state.
        /// </summary>
        public Tower.ETowerState m_eTowerState = ETowerState.TOWER_UNDER_CONSTACTION;

    }
    /// <summary>
    /// Replaced outright by Load, and temporarily swapped for a fresh instance while Load replays
    /// upgrades.
    /// </summary>
    protected PrivateData m_PrivateData = new PrivateData();
    public int MonstersKillToUpgrade {
        get {
            return m_PrivateData.m_nMonstersKillToUpgrade;
        }
    }

    public float Range
    {
        get
        {
            // Throws if read before Awake has assigned m_COTowerRange from _TowerRangeActive.
            return m_COTowerRange.Range;
        }
    }

    protected bool m_bCanBePressed = true;
    public bool CanBePressed
    {
        get
        {
            return m_bCanBePressed;
        }
        set
        {
            m_bCanBePressed = value;
        }
    }

    /// <summary>
    /// Fraction of kills still missing at the current level, not the fraction already done. At
    /// level 0 with 10 of 15 kills missing it returns 10/15 ≈ 0.667. BuyUpgrade turns this into the
    /// upgrade wait time.
    /// </summary>
    public float MonstersPercentToUpgrade {
        get {
            float fPercent = 0.0f;
            // The bound check keeps the array index valid; at level 3 it divides by the unused 99
            // entry.
            if ( m_PrivateData.m_nTowerUpgrade <= m_nMaxTowerUpgrade) {
                fPercent = (float)m_PrivateData.m_nMonstersKillToUpgrade / m_tMonstersKillToupgrade[m_PrivateData.m_nTowerUpgrade]; 
            }
            return fPercent;
        }
    }

    public float PercentToUpgrade {
        //proceny chwilowego dotego co my ma wiezyczka a lvl max
        get {
            // Runs from 0 to 1 as UpdateUnderUpgrade raises m_fTimeToUpgrade toward _UpgradeTime.
            // Dividing by zero is only possible if _UpgradeTime is set to 0.
            return ( m_PrivateData.m_fTimeToUpgrade / _UpgradeTime ); //to tyle jeszcze brakuje do zbudowania nastepnego poziomu wiezyczki
        }
    }

    public int TotalCost {
        get {
            return m_PrivateData.m_nTotalCost;
        }
    }
    public int TowerID {
        get {
            return m_PrivateData.m_nTowerID;
        }
        set {
            m_PrivateData.m_nTowerID = value;
        }
    }
    public string PrefabName {
        get {
            return m_PrivateData.m_strPrefabName;
        }
        set {
            m_PrivateData.m_strPrefabName = value;
        }
    }
    public TowerWeapon COCurrentWeapon {
        get {
            return m_COCurrentWeapon;
        }
    }
    public TowerRange COTowerRange {
        get {
            return m_COTowerRange;
        }
    }
    public TowerAnimation COTowerAnim {
        get {
            return m_COTowerAnim;
        }
    }
    public ETowerState TowerState {
        get {
            return m_PrivateData.m_eTowerState;
        }
        set {
            m_PrivateData.m_eTowerState = value;
        }
    }
    public ETowerType TowerType {
        get {
            return m_eTowerType;
        }
    }
    /// <summary>
    /// Price of the next level, read from the entry after the current one. It returns 0 at level 3
    /// so the array is never read past its end.
    /// </summary>
    public int UpgradeCost {
        get {
            if ( m_PrivateData.m_nTowerUpgrade < m_nMaxTowerUpgrade) {
                return TowerCost[m_PrivateData.m_nTowerUpgrade + 1];
            }
            return 0;
        }
    }
    /// <summary>
    /// Price of the current level alone; TotalCost holds the sum over all levels reached.
    /// </summary>
    public int TowerValue {
        get {
            return TowerCost[m_PrivateData.m_nTowerUpgrade];
        }
    }
    public bool IsUpgradeable {
        get {
            if ( m_PrivateData.m_nTowerUpgrade < m_nMaxTowerUpgrade) {
                return true;
            }
            return false;
        }
    }
    public int TowerUpgrade {
        get {
            return m_PrivateData.m_nTowerUpgrade;
        }
    }
    public bool IsUpgrading {
        get {
            return ( m_PrivateData.m_eTowerState == Tower.ETowerState.TOWER_UPGRADING );
        }
    }
    public bool IsDraging {
        get {
            return m_PrivateData.m_bIsDraging;
        }
    }
    /// <summary>
    /// True for both TOWER_ACTIVE and TOWER_UPGRADING. An upgrading tower still counts as placed
    /// and clickable.
    /// </summary>
    public bool IsActive {
        get {
            return (m_PrivateData.m_eTowerState == Tower.ETowerState.TOWER_UNDER_CONSTACTION) ? false : true;
        }
    }
    /// <summary>
    /// Write-only switch that turns range-driven shooting on or off by enabling or disabling the
    /// active range component.
    /// </summary>
    public bool EnableShoot {
        set { 
            if ( m_COTowerRange != null ) {                 
                m_COTowerRange.enabled = value;
            }
        }
    }
    public bool CanShoot {
        get {
            // Needs m_COTowerAnim, which exists only after InitStart or a load has built the tower
            // visual.
            return !m_COTowerAnim.isUpgrading() && IsActive;
        }
    }
    /// <summary>
    /// A second kill counter that, unlike m_nMonstersKilled, can be overwritten from outside and is
    /// not saved.
    /// </summary>
    protected int m_nCounterMonsterKilled = 0;
    public int CounterMonsterKilled {
        get {
            return m_nCounterMonsterKilled;
        }
        set {
            m_nCounterMonsterKilled = value;
        }
    }
    public int TotalMonstersKilled {
        get {
            return m_PrivateData.m_nMonstersKilled;
        }
    }
    /// <summary>
    /// Static events raised for any tower: the first after each kill, the second after each
    /// successful upgrade.
    /// </summary>
    public static event delegateTower EventTowerKilledMonster;
    public static event delegateTower EventTowerUpgrade;

    /// <summary>
    /// Set before Start runs to make Start skip InitStart for a tower whose state is restored by
    /// Load.
    /// </summary>
    public bool IsLoaded {
        set {
            m_bTowerLoaded = value;
        }
    }
    public string TowerPlaceName {
        get {
            // Empty while dragging or before a place is found, so callers never get the name of a
            // place that is only being hovered.
            if (m_COClosestTowerPlace != null && !IsDraging) {
                return m_COClosestTowerPlace.name;
            }
            return string.Empty;
        }
    }
    public Vector3 WeaponOffset {
        get {
            return m_COCurrentWeapon.ShootOffset;
        }
    }

    public float WeaponRange {
        get {
            return m_COCurrentWeapon.WeaponRange;
        }
    }

    protected GameObject m_GOMedals;
    protected GameObject m_GOTutorial;

    public virtual void Awake()
	{
        // Four entries are needed, one per level 0 to 3. Shorter arrays are only logged here; they
        // fail later when indexed.
        if (TowerCost.Length <= m_nMaxTowerUpgrade || Tower_Weapon.Length <= m_nMaxTowerUpgrade)
		{
			Debug.LogError( "Nie sa uzupenione pola dotyczace Upgrade w Tower" );
		}

        m_COTransform = transform;
        m_COTowerRange = _TowerRangeActive;
        m_COTowerRangeRed = _TowerRangeNotActive;

    }

    public virtual void Start()
	{
        // A loaded tower is expected to be built by the load path, so InitStart is skipped to
        // avoid building the visual and weapon twice.
        if (!m_bTowerLoaded) {
            InitStart();
        }
        // Game logic runs on LogicManager's event instead of Update. OnDestroy removes the handler
        // so a destroyed tower is not called again.
        LogicManager.EventLogicUpdate += LogicUpdate;
	}

    protected virtual void OnDestroy()
    {
        LogicManager.EventLogicUpdate -= LogicUpdate;
    }


	/// <summary>
	/// /GAME LOGIC
	/// </summary>
	public virtual void LogicUpdate()
	{
        // In normal play, each state has its own update. At end of game, construction can still
        // finish and built towers only animate; they no longer shoot or progress an upgrade.
        if (Level.instance.StageState == Level.EGameState.MODE_NORMAL) {
            switch (m_PrivateData.m_eTowerState) {
                case ETowerState.TOWER_ACTIVE:
                    UpdateStateActive();
                    m_COTowerAnim.UpdateLogic();
                    break;
                case ETowerState.TOWER_UNDER_CONSTACTION:
                    UpdateStateUnderConstraction();
                    break;
                case ETowerState.TOWER_UPGRADING:
                    UpdateUnderUpgrade();
                    m_COTowerAnim.UpdateLogic();
                    break;
            }
        } else if (Level.instance.StageState == Level.EGameState.END_GAME) {
            if (m_PrivateData.m_eTowerState == Tower.ETowerState.TOWER_UNDER_CONSTACTION) {
                UpdateStateUnderConstraction();
            } else {
                m_COTowerAnim.UpdateLogic();
            }
        }
	}
    /// <summary>
    /// A shot waiting to spawn its bullet. Only the remaining delay is read by UpdateStateActive.
    /// </summary>
    protected class BulletData
    {
        public float   m_fWaitTime;
        public Vector3 m_vTarget;
    }
    protected List<BulletData> m_vWaitingBullets = new List<BulletData>();
    protected virtual void UpdateStateActive()
    {
        // Walks backwards so RemoveAt does not skip the next entry. Each entry counts down by the
        // logic delta time, and once it reaches zero CreateBullet picks a target at that moment.
        for (int i = m_vWaitingBullets.Count - 1; i >= 0; --i) {
            m_vWaitingBullets[i].m_fWaitTime -= LogicManager.deltaTime;
            if (m_vWaitingBullets[i].m_fWaitTime <= 0.0f) {
                CreateBullet();
                m_vWaitingBullets.RemoveAt(i);
            }
        }

        // Keeps every reload bar in step with the weapon's shot timer each logic tick.
        for (int i = 0; i < m_COTowerAnim._FiringBar.Length; ++i) {
            m_COTowerAnim._FiringBar[i].UpdateOffset(m_COCurrentWeapon);
        }
    }
    protected virtual void UpdateUnderUpgrade()
    {
        // The upgrade finishes when the timer reaches _UpgradeTime. The state must be set to
        // ACTIVE before UpgradeTower, because UpgradeTower refuses to run while IsUpgrading is
        // true.
        m_PrivateData.m_fTimeToUpgrade += LogicManager.deltaTime;
        if (m_PrivateData.m_fTimeToUpgrade >= _UpgradeTime) {
            m_PrivateData.m_fTimeToUpgrade = 0.0f;
            m_PrivateData.m_eTowerState = ETowerState.TOWER_ACTIVE;
            UpgradeTower(true);
                                  
            //upadte mi GUI
            GUIMenuTowerSelect.instance.onUnselectTower( this );


            //fading
            m_COTowerRange.FadeInOut();
           	SoundManager.instance.PlaySound(_SfxUpgrade);
        }
    }

    //update jezeli jestesmy w stanie under construction
    protected virtual void UpdateStateUnderConstraction() 
    {

        // Construction only progresses once the tower has been dropped. The clip's speed is set to
        // 0 in InitAnimUnderConstraction, so its time is advanced here by hand and pausing the
        // logic pauses the build.
        if ( !IsDraging ) {
            if (m_AnimUnderConstraction)
            {
                m_AnimUnderConstraction["idle"].time += LogicManager.deltaTime * _AnimSpeedUnderConstraction;
                if (m_AnimUnderConstraction["idle"].normalizedTime >= 1.0f )
                {
                    // Each full pass of the clip moves the texture a quarter to the right. From x
                    // = 0 the passes give 0.25, 0.5 and 0.75, which rewind the clip; the fourth
                    // pass reaches 1.0 and finishes the build.
                    m_PrivateData.m_vOffsetUnderConstraction.x += (1.0f / 4.0f);
                    if (m_PrivateData.m_vOffsetUnderConstraction.x < 1.0f)
                    {
                        m_COMaterialBorn.SetTextureOffset("_MainTex", m_PrivateData.m_vOffsetUnderConstraction);
                        m_AnimUnderConstraction.Rewind("idle");
                    }
                    else
                    {

                        FxManager.instance.EmitFx(_FxUnderConstraction, m_COTransform.position);
                        // Re-enables the tower's own renderers and destroys the construction
                        // object before the tower turns active.
                        InitAnimUnderConstraction(false);
                        m_PrivateData.m_eTowerState = ETowerState.TOWER_ACTIVE;
                        m_COTowerRange.FadeInOut();
                        SoundManager.instance.PlaySound(SoundManager.ESoundID.TOWER_BORN);

                        // Generals met during construction only hid their medal, so it is shown
                        // now that the tower is built.
                        if (m_nNumMetGenerals > 0 && m_GOMedals != null)
                        {
                            m_GOMedals.SetActiveRecursively(true);
                        }

                        m_COTowerAnim.LidVisible = false;
                        SetActiveFiringBar(true);
                        // Immediately puts the new tower to sleep if no monster of its colour is
                        // left.
                        GameStatusTowerSleep();
                    }
                }
            }
            else
            {
                //nie ma animacji
                m_PrivateData.m_eTowerState = ETowerState.TOWER_ACTIVE;
                // Fallback when the construction object has no clip: the tower becomes active at
                // once.
                m_COTowerRange.Visible = false;
                SetActiveFiringBar(true);

            }
        }
    }

    protected void SetActiveFiringBar( bool bActive)
    {
        for (int i = 0; i < m_COTowerAnim._FiringBar.Length; ++i) {
            m_COTowerAnim._FiringBar[i].SetActive(bActive, m_COCurrentWeapon);
        }
    }

    /// <summary>
    /// Builds the level visual and weapon from the level arrays, sets cost and kill target for the
    /// current level, prepares the reload bars and sizes both range meshes to the weapon range. The
    /// red range starts visible because the tower is not yet on a free place. Needs Awake to have
    /// run first.
    /// </summary>
    public void InitStart()
    {
        m_COTowerRangeRed.enabled = false;
        m_GOTower = Instantiate(Tower_Vectors[m_PrivateData.m_nTowerUpgrade],m_COTransform.position, Tower_Vectors[m_PrivateData.m_nTowerUpgrade].transform.rotation ) as GameObject;
        m_GOTower.transform.parent = m_COTransform;


        m_GOCurrentWeapon = Instantiate(Tower_Weapon[m_PrivateData.m_nTowerUpgrade], m_COTransform.position, Quaternion.identity) as GameObject;
        m_GOCurrentWeapon.transform.parent = m_COTransform;
        m_COCurrentWeapon = m_GOCurrentWeapon.GetComponent<TowerWeapon>();

        m_PrivateData.m_nTotalCost = TowerCost[m_PrivateData.m_nTowerUpgrade];
        m_PrivateData.m_nMonstersKillToUpgrade = m_tMonstersKillToupgrade[m_PrivateData.m_nTowerUpgrade];


        m_COTowerAnim = m_GOTower.GetComponentInChildren<TowerAnimation>();
        for (int i = 0; i < m_COTowerAnim._FiringBar.Length; ++i) {
            m_COTowerAnim._FiringBar[i].Init();
        }

        m_COTowerRange.InitMesh();
        m_COTowerRange.Visible = false;
        m_COTowerRange.InitRange(m_COCurrentWeapon.WeaponRange);

        m_COTowerRangeRed.InitMesh();
        m_COTowerRangeRed.InitRange(m_COCurrentWeapon.WeaponRange);
        m_COTowerRangeRed.Visible = true;
    }

    protected virtual void OnDrawGizmos()
    {
        // Only in play mode, because m_COTransform is set in Awake.
        if (Application.isPlaying && _DrawGizmos) {
            Gizmos.color = new Color(1.0f, 0.0f, 1.0f, 0.125f);
            Gizmos.DrawWireSphere(m_COTransform.position, m_COTowerRange.Range);
        }
    }

    /// <summary>
    /// initalizaja animacji po stworzniu
    /// </summary>
    protected void InitAnimUnderConstraction( bool bCreate )
    {
        
        // Without a construction prefab there is nothing to animate, so the tower is made active
        // at once and the rest is skipped.
        if (_ObjUnderConstraction == null)
        {
            m_PrivateData.m_eTowerState = ETowerState.TOWER_ACTIVE;
            m_COTowerRange.Visible = false;
            return;
        }

        // When building, every renderer already under this object is hidden so only the
        // construction object shows; with bCreate false they are shown again. The construction
        // object is instantiated after this loop, so its own renderers are not hidden.
        MeshRenderer[] vMeshes = gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < vMeshes.Length; ++i)
        {
            vMeshes[i].enabled = !bCreate;
        }
        SkinnedMeshRenderer[] vSkinnedMeshes = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < vSkinnedMeshes.Length; ++i)
        {
            vSkinnedMeshes[i].enabled = !bCreate;
        }
        if (bCreate)
        {
            m_GOUnderConstraction = Instantiate(_ObjUnderConstraction) as GameObject;
            m_GOUnderConstraction.transform.parent = transform;
            // The prefab's own world position and rotation are reused as the local offset under
            // this tower.
            m_GOUnderConstraction.transform.localPosition = _ObjUnderConstraction.transform.position;
            m_GOUnderConstraction.transform.localRotation = _ObjUnderConstraction.transform.rotation;

            //animation meterial
            m_AnimUnderConstraction = m_GOUnderConstraction.transform.GetChild(0).animation;
            m_SkmUnderConstraction = m_GOUnderConstraction.GetComponentInChildren<SkinnedMeshRenderer>();
            m_COMaterialBorn = m_SkmUnderConstraction.material;

            if (m_AnimUnderConstraction)
                m_AnimUnderConstraction["idle"].speed = 0.0f;

            if (m_AnimUnderConstraction == null)
            {
                Debug.LogError("NIe ma m_AnimUnderConstraction");
            }
            if (m_SkmUnderConstraction == null)
            {
                Debug.LogError("NIe ma m_SkmUnderConstraction");
            }

            // Picks the texture-sheet row by tower colour: red uses y = -0.25 and blue uses y =
            // -0.5. The red-blue type keeps the default row.
            switch (m_eTowerType) {
                case ETowerType.TOWER_RED:
                    m_PrivateData.m_vOffsetUnderConstraction.y = -1.0f / 4.0f;
                    m_COMaterialBorn.SetTextureOffset("_MainTex", m_PrivateData.m_vOffsetUnderConstraction);
                    break;
                case ETowerType.TOWER_BLUE:
                    m_PrivateData.m_vOffsetUnderConstraction.y = -2.0f / 4.0f;
                    m_COMaterialBorn.SetTextureOffset("_MainTex", m_PrivateData.m_vOffsetUnderConstraction);
                    break;
                case ETowerType.TOWER_RED_BLUE:
                    //nie ma tekstury dla tego                  
                    break;
            }

        } else {
            Destroy(m_GOUnderConstraction);            					
        }
    }


    //shoot case next section is TowerExtention
    public void EmitFXShoot()
    {
        // Effect is played only when the weapon defines one and a monster this tower can target is
        // in range. It is placed at the tower position plus the weapon's effect offset.
        if ( m_COCurrentWeapon._FxShootID != FxManager.EFxId.NONE &&
            MonsterManager.instance.IstMonsterInRange( m_COTowerRange.Position, m_COTowerRange.Range, this) )  {
            
            FxManager.instance.EmitFx(m_COCurrentWeapon._FxShootID, m_COTransform.position + m_COCurrentWeapon._FxOffset);
        }
    }
    //shoot case next section is TowerExtention
    public IEnumerator EmitFXShootWithWait()
    {
        // Coroutine form: waits _WaitTimeToCreateShootFx and checks weapon and targets again after
        // the wait, so no effect plays if the monster left range meanwhile.
        yield return new WaitForSeconds(_WaitTimeToCreateShootFx);
        if ( m_COCurrentWeapon._FxShootID != FxManager.EFxId.NONE &&
                    MonsterManager.instance.IstMonsterInRange( m_COTowerRange.Position, m_COTowerRange.Range, this) )  {
                    
                    FxManager.instance.EmitFx(m_COCurrentWeapon._FxShootID, m_COTransform.position + m_COCurrentWeapon._FxOffset);
        }
    }




    //shoot case next section is TowerExtention
    public void EmitFXShoot(Vector3 vPosition)
    {
        // Same checks as the parameterless version, but the effect goes to the given world
        // position.
        if (m_COCurrentWeapon._FxShootID != FxManager.EFxId.NONE) {
            if (MonsterManager.instance.IstMonsterInRange(m_COTowerRange.Position, m_COTowerRange.Range, this)) {
                FxManager.instance.EmitFx(m_COCurrentWeapon._FxShootID, vPosition);
            }
        }
    }
    //shoot case next section is TowerExtention
    public IEnumerator EmitFXShootWithWait(Vector3 vPosition)
    {
        // Delayed version of the positioned effect, with the range check made after the wait.
        yield return new WaitForSeconds(_WaitTimeToCreateShootFx);
        if (m_COCurrentWeapon._FxShootID != FxManager.EFxId.NONE) {
            if (MonsterManager.instance.IstMonsterInRange(m_COTowerRange.Position, m_COTowerRange.Range, this)) {
                FxManager.instance.EmitFx(m_COCurrentWeapon._FxShootID, vPosition);
            }
        }
    }


    /// <summary>
    /// metody publiczne wywolywanie przez manager lub z zewnatrz
    /// </summary>

    public void KillYourself() 
    {
        //informowanie generalow
        for (int i = 0; i < m_vMetGenerals.Count; ++i) {
            // Gives back each general's influence count, skipping generals already destroyed. Only
            // then are the reload-bar materials freed and the object destroyed.
            if (m_vMetGenerals[i] != null) {
                m_vMetGenerals[i].NumTowersInfluence--;
            }
        }
        EvDestroyed();
        Destroy(gameObject);
    }
    public void StartDraging( int nTowerID )
    {
        // Marks the tower as being dragged, which enables the tower-place trigger handling and
        // makes Load discard it if it is saved in this state.
        m_PrivateData.m_bIsDraging = true;
        m_PrivateData.m_nTowerID = nTowerID;
    }


    //upgrade 
    public virtual void BuyUpgrade() 
    {
        // Charges through GameStatus and starts the timed upgrade. The timer starts at (1 -
        // missing fraction) x _UpgradeTime. With 10 of 15 kills missing and _UpgradeTime 1.0 it
        // starts at about 0.333, leaving about 0.667 s, so earlier kills shorten the wait.
        if ( IsUpgradeable ) {
            GameStatus.instance.EvBuyUpgradeTower( this );
            m_PrivateData.m_eTowerState = ETowerState.TOWER_UPGRADING;
            m_PrivateData.m_fTimeToUpgrade = (1.0f - MonstersPercentToUpgrade) * _UpgradeTime;
            m_bUpgradeWasBought = true;
        }
    }


	public virtual void Shoot()
	{		
        // Both ready flags are cleared here; SetReadyToShoot sets only the range flag again. The
        // bullet itself is queued and spawned after _WaitTimeToCreateBullet by UpdateStateActive.
        m_COTowerRange.ReadyToShoot = false;
		m_COCurrentWeapon.ReadyToShoot = false;

		m_COTowerAnim.onShoot();
        //Spawn bullets
        var bullet = new BulletData();
        bullet.m_fWaitTime = _WaitTimeToCreateBullet;
        m_vWaitingBullets.Add( bullet );
	}

	public void SetReadyToShoot( bool status )
	{				
		m_COTowerRange.ReadyToShoot = status;
	}

	public bool CheckTarget( GameObject target )
	{
		// The GameObject is reduced to its Monster component and the type rule is applied there.
		Monster monster = target.GetComponent<Monster>();

        return CheckTarget(monster);
	}

    public bool CheckTarget(Monster monster)
    {
        // Red towers hit only red monsters, blue towers only blue ones, and red-blue towers hit
        // both. Any other type is refused.
        switch (m_eTowerType) {
            case ETowerType.TOWER_RED:
                if (monster.MonsterType == Monster.EMonsterType.MONSTER_RED) {
                    return true;
                }
                else
                    return false;

            case ETowerType.TOWER_BLUE:
                if (monster.MonsterType == Monster.EMonsterType.MONSTER_BLUE) {
                    return true;
                }
                else
                    return false;

            case ETowerType.TOWER_RED_BLUE:
                if (monster.MonsterType == Monster.EMonsterType.MONSTER_RED ||
                    monster.MonsterType == Monster.EMonsterType.MONSTER_BLUE) {

                    return true;
                }
                else
                    return false;
            default:
                return false;
        }

    }

    public virtual bool UpgradeTower( bool bEmitFx )
    {
        // Runs only for a placed, non-upgrading tower below level 3. m_nNumMetGenerals is zeroed
        // because the general loop below re-applies each boost and counts it again.
        if (IsActive && IsUpgradeable && !IsUpgrading) {
            m_nNumMetGenerals = 0;
            m_PrivateData.m_nTowerUpgrade++;

            //destroy wiezyczki
            for (int i = 0; i < m_COTowerAnim._FiringBar.Length; ++i) {
                // Frees the reload-bar materials of the old visual before it is destroyed; the new
                // visual's bars are set up again at the end.
                m_COTowerAnim._FiringBar[i].OnDestroy();
            }
            Destroy(m_GOTower);

            m_GOTower = Instantiate(Tower_Vectors[m_PrivateData.m_nTowerUpgrade], m_COTransform.position, Tower_Vectors[m_PrivateData.m_nTowerUpgrade].transform.rotation) as GameObject;
            m_GOTower.transform.parent = m_COTransform;

            m_COTowerAnim = m_GOTower.GetComponentInChildren<TowerAnimation>();

            //bron 
            Destroy(m_GOCurrentWeapon);


            m_GOCurrentWeapon = Instantiate(Tower_Weapon[m_PrivateData.m_nTowerUpgrade], m_COTransform.position, Quaternion.identity) as GameObject;
            m_GOCurrentWeapon.transform.parent = m_COTransform;

            m_COCurrentWeapon = m_GOCurrentWeapon.GetComponent<TowerWeapon>();

            // The new weapon comes straight from its prefab without general boosts, so the range
            // circle is sized to its base range until the loop below multiplies it in again.
            m_COTowerRange.Srednica = m_COCurrentWeapon.WeaponRange;
            m_COTowerAnim.onUpgrade();
            if (bEmitFx) {
                EmitFXUpgrade();
            }

            // TotalCost gains the new level's price, and the kill countdown restarts at the new
            // level's target. Going from level 0 to 1 adds TowerCost[1] and resets the countdown
            // to 30.
            m_PrivateData.m_nTotalCost += TowerCost[m_PrivateData.m_nTowerUpgrade];
            m_PrivateData.m_nMonstersKillToUpgrade = m_tMonstersKillToupgrade[m_PrivateData.m_nTowerUpgrade];

            //update generali
            for (int i = m_vMetGenerals.Count - 1; i >= 0; --i) {
                if (m_vMetGenerals[i] != null) {                    
                    m_vMetGenerals[i].NumTowersInfluence--;
                    EvMetGeneral(m_vMetGenerals[i]);
                }
                else {
                    m_vMetGenerals.RemoveAt(i);
                }
            }
            if (_DelegateTowerUpgrade != null) {
                _DelegateTowerUpgrade();
            }

            for (int i = 0; i < m_COTowerAnim._FiringBar.Length; ++i) {
                m_COTowerAnim._FiringBar[i].Init();
                m_COTowerAnim._FiringBar[i].SetActive(true, m_COCurrentWeapon);
            }
            // Only upgrades started by BuyUpgrade are reported to achievements; the flag is then
            // cleared.
            if (m_bUpgradeWasBought) {
                JDAchievements.instance.EvTowerUpgrade(this);
                m_bUpgradeWasBought = false;
            }
            if (EventTowerUpgrade != null) {
                EventTowerUpgrade(this);
            }
            return true;
        }
        return false;
    }
	public void GetMonstersInRange( ref List<MonsterManager.CMonsterDistPair> array )
	{
		// Delegates the range query to the active range, which fills the caller's list.
		m_COTowerRange.GetMonstersInRange( ref array );
	}

    public virtual void GameStatusTowerSleep() 
    {
        // Puts the tower to sleep and hides its reload bars once no monster it can hit is left:
        // index 0 counts red monsters and index 1 counts blue ones. Red-blue towers sleep only
        // when both counts are zero.
        if (m_PrivateData.m_eTowerState != ETowerState.TOWER_UNDER_CONSTACTION) {
            switch (m_eTowerType) {
                case ETowerType.TOWER_RED:
                    if (GameStatus.instance.GetNumMonsters(0) == 0) {
                        m_COTowerAnim.onSleep();
                        SetActiveFiringBar(false);
                    }
                    break;
                case ETowerType.TOWER_BLUE:
                    if (GameStatus.instance.GetNumMonsters(1) == 0) {
                        m_COTowerAnim.onSleep();
                        SetActiveFiringBar(false);
                    }
                    break;
                case ETowerType.TOWER_RED_BLUE:
                    if (GameStatus.instance.GetNumMonsters(0) == 0 && GameStatus.instance.GetNumMonsters(1) == 0) {
                        m_COTowerAnim.onSleep();
                        SetActiveFiringBar(false);
                    }
                    break;
                default:
                    Debug.LogError("Typ nie jest obslugiwany !!!!");
                    break;
            }
        }
    }

    public virtual void GameStatusTowerWakeUp()
    {
        // The reverse of GameStatusTowerSleep: only a sleeping, built tower wakes up, once at
        // least one monster it can hit exists again.
        if (m_PrivateData.m_eTowerState != ETowerState.TOWER_UNDER_CONSTACTION && m_COTowerAnim.isSleeping()) {
            switch (m_eTowerType) {
                case ETowerType.TOWER_RED:
                    if (GameStatus.instance.GetNumMonsters(0) > 0) {
                        m_COTowerAnim.onIdle();
                        SetActiveFiringBar(true);
                    }
                    break;
                case ETowerType.TOWER_BLUE:
                    if (GameStatus.instance.GetNumMonsters(1) > 0) {
                        m_COTowerAnim.onIdle();
                        SetActiveFiringBar(true);
                    }
                    break;
                case ETowerType.TOWER_RED_BLUE:
                    if (GameStatus.instance.GetNumMonsters(0) > 0 || GameStatus.instance.GetNumMonsters(1) > 0) {
                        m_COTowerAnim.onIdle();
                        SetActiveFiringBar(true);
                    }
                    break;

                default:
                    Debug.LogError("Typ nie jest obslugiwany !!!!");
                    break;
            }
        }
    }

    //tower selling panel
    public virtual void SellTower()
    {
        // The tower place, tower menu, tower manager and game status are notified in turn before
        // the tower destroys itself.
        m_COClosestTowerPlace.OnSellTower();        
        GUIMenuTowerSelect.instance.onSellTower(this);
        TowerManager.instance.EvSellTower(this);
        GameStatus.instance.EvSellTower(this);
        KillYourself();
    }

	public void UnselectTower()
	{
        
		// Hides the range only if it is the selected one.
		if (  m_COTowerRange.IsSelected ) {
			m_COTowerRange.Visible = false;
		}
	}
	

    //colision while draging ( to indetyfikacji collidera tower place)
	void OnTriggerStay( Collider other )
	{
        // While dragging, keeps pointing at the nearest overlapping tower place. It switches only
        // when another place is strictly closer, and refreshes the range colour only on a switch.
        if (m_PrivateData.m_bIsDraging && other.tag == "TowerPlace") {
            if (!m_GOClosestTowerPlace) {
                m_GOClosestTowerPlace = other.gameObject;
                m_COClosestTowerPlace = m_GOClosestTowerPlace.GetComponent<TowerPlace>();
                UpdateVisibleRange();
            }
            else if (other.gameObject != m_GOClosestTowerPlace) {
                // Both distances are measured from the tower to the centre of each place.
                float fClosestDist = (m_GOClosestTowerPlace.transform.position - m_COTransform.position).magnitude;
                float fNewDist = (other.transform.position - m_COTransform.position).magnitude;

                if (fNewDist < fClosestDist) {
                    m_GOClosestTowerPlace = other.gameObject;
                    m_COClosestTowerPlace = m_GOClosestTowerPlace.GetComponent<TowerPlace>();
                    UpdateVisibleRange();
                }
            }
        }
	}

	void OnTriggerEnter( Collider other )
	{
		// Same nearest-place choice as OnTriggerStay, but the range colour is refreshed on every
		// entry.
		if( m_PrivateData.m_bIsDraging && other.tag == "TowerPlace" )
		{
			if( !m_GOClosestTowerPlace )
			{
				m_GOClosestTowerPlace = other.gameObject;
                m_COClosestTowerPlace = m_GOClosestTowerPlace.GetComponent<TowerPlace>();
			} else {
				float fClosestDist = ( m_GOClosestTowerPlace.transform.position - m_COTransform.position ).magnitude;
				float fNewDist = ( other.transform.position - m_COTransform.position ).magnitude;

				if( fNewDist < fClosestDist ) {
					m_GOClosestTowerPlace = other.gameObject;
                    m_COClosestTowerPlace = m_GOClosestTowerPlace.GetComponent<TowerPlace>();
				}
			}
			UpdateVisibleRange();
		}

	}
	void OnTriggerExit( Collider other )
	{
		// Forgets the place only when the tower leaves the one currently chosen, and shows the red
		// range until another place is entered.
		if( m_PrivateData.m_bIsDraging && other.tag == "TowerPlace" && other.gameObject == m_GOClosestTowerPlace )
		{
			m_GOClosestTowerPlace = null;
            m_COClosestTowerPlace = null;
			m_COTowerRange.Visible = false;
			m_COTowerRangeRed.Visible = true;
		}
	}

    protected void UpdateVisibleRange()
    {
        // The normal range is shown only over a free place; otherwise the red range signals that
        // the tower cannot be dropped there.
        if (m_COClosestTowerPlace && m_COClosestTowerPlace.IsFree)
        {
            m_COTowerRange.Visible = true;
            m_COTowerRangeRed.Visible = false;
        }
        else
        {
            m_COTowerRange.Visible = false;
            m_COTowerRangeRed.Visible = true;
        }
    }

    protected void EmitFXUpgrade() 
    {
        FxManager.instance.EmitFx(FxManager.EFxId.TOWER_UPGRADE,m_COTransform.position);
    }

	protected virtual void CreateBullet()
	{
        // Targets the monster in range that is closest to the end of its path. If none is left
        // after the delay, the queued shot spawns nothing and plays no sound.
        Monster coMonster = MonsterManager.instance.GetMonsterInRangeClosestToEndPath(m_COTowerRange.Position, m_COTowerRange.Range, this);
		
		//bullet
        if (coMonster != null) {

            GameObject objBullet = Instantiate(m_COCurrentWeapon.Bullet, m_COTransform.position, Quaternion.identity) as GameObject;                        
            TowerBulletBase coBullet = objBullet.GetComponent<TowerBulletBase>();   //tutaj bulletType
            // The bullet is parented to the tower, so it is destroyed together with the tower.
            objBullet.transform.parent = m_COTransform;

            coBullet.InitBullet(m_COCurrentWeapon, coMonster, this);
            SoundManager.instance.PlaySound(SfxShoot);
            EmitFXShoot();
        }
	}

    //creation w zaleznosci od tego jak zbierzemy Bullet z dodatkowymi prametrami jak ballisty etc..
    protected virtual void CreateBullet(Vector3 vTarget)
    {

        // Unlike the parameterless version, fires at a position with no target check; the shoot
        // effect still needs a monster in range.
        GameObject objBullet = Instantiate(m_COCurrentWeapon.Bullet, m_COTransform.position, Quaternion.identity) as GameObject;
        TowerBulletBase coBullet = objBullet.GetComponent<TowerBulletBase>();   //tutaj bulletType
        objBullet.transform.parent = m_COTransform;

        coBullet.InitBullet(m_COCurrentWeapon, vTarget, this);
        SoundManager.instance.PlaySound(SfxShoot);
        EmitFXShoot();
    }

    //tutorial used by Tower and GeneralTower
    public void CreateTutorial(GameObject goAnimPressTower) {
        // Places the tutorial object at the tower position plus the prefab's own position, as a
        // child of the tower. A null prefab creates nothing.
        if (goAnimPressTower) {
        m_GOTutorial = Instantiate( goAnimPressTower
            ,m_COTransform.position + goAnimPressTower.transform.position
            ,Quaternion.identity ) as GameObject;
        m_GOTutorial.transform.parent = m_COTransform;
        }
    }

    //tutorial used by Tower and GeneralTower
    public void DeleteTutorial() {
        // Safe to call repeatedly; the reference is cleared after destroying.
        if (m_GOTutorial != null) {
            Destroy(m_GOTutorial);
            m_GOTutorial = null;
        }
    }

    ////////////////////SavXML
	//metody dla SaveManager
    public void Save(string strSaveName)
    {
        // Copies position, chosen place name and the weapon's shot timer into PrivateData before
        // writing it. It needs m_GOClosestTowerPlace set, so the tower must already stand on a
        // place.
        m_PrivateData.m_vPosition = m_COTransform.position;
        m_PrivateData.m_strClosestPlaceName = m_GOClosestTowerPlace.name;
        m_PrivateData.m_fTimeToShoot = m_COCurrentWeapon.TimeToShoot;
        JellyPrefs.SaveObject(strSaveName, m_PrivateData );
    }

    public void Load(PrivateData coPrivateData)
    {
        // A tower saved while being dragged is destroyed rather than restored.
        m_PrivateData = coPrivateData;
        m_bTowerLoaded = true;

        if (!m_PrivateData.m_bIsDraging) {
            //initializacja
            m_COTransform.position = m_PrivateData.m_vPosition;
            // The saved level is rebuilt by running UpgradeTower once from the level below. A
            // fresh ACTIVE PrivateData is swapped in for that call so its guard passes, then the
            // saved data is restored. This keeps the saved cost, kills and state instead of the
            // values the upgrade computes. Saved level 2 runs UpgradeTower from 1 to 2. This path
            // and the weapon timer below need m_COTowerAnim and m_COCurrentWeapon to exist
            // already.
            if (m_PrivateData.m_nTowerUpgrade > 0) {
                //odtworzenie zapisanego poziomu; koszt, zabicia i stan zostaja z zapisu
                m_PrivateData = new PrivateData();
                m_PrivateData.m_nTowerUpgrade = coPrivateData.m_nTowerUpgrade;
                m_PrivateData.m_eTowerState = ETowerState.TOWER_ACTIVE;
                m_PrivateData.m_nTowerUpgrade--;
                UpgradeTower(false);
                m_PrivateData = coPrivateData;
            }

            // The place is looked up by the saved name, so that name must still resolve to a
            // TowerPlace.
            m_GOClosestTowerPlace = GameObject.Find(m_PrivateData.m_strClosestPlaceName);
            m_COClosestTowerPlace = m_GOClosestTowerPlace.GetComponent<TowerPlace>();
            m_COCurrentWeapon.TimeToShoot = m_PrivateData.m_fTimeToShoot;

            // Places the tower without charging for it again.
            OnDropTower(false);


            if (m_PrivateData.m_eTowerState != ETowerState.TOWER_UNDER_CONSTACTION) {
                m_COTowerRange.OnClick();
            }

            // A tower saved during an upgrade keeps its state and timer, so the menu and upgrade
            // icon are restored over it.
            if (m_PrivateData.m_eTowerState == ETowerState.TOWER_UPGRADING) {
                GUIMenuTowerSelect.instance.PlaceOverTower(this);
                GUIButtonUpgrade.instance.CreateUpgradeIcon(this);
            }
        } else {
            KillYourself();
        }
    }

    //event zabicia przeciwnika
    public void EvKillMonster(Monster monster)
    {
        // Both kill counters grow. Below level 3 the countdown drops, and at zero it triggers a
        // free upgrade with effects. Starting at level 0, the 15th kill raises the tower to level
        // 1 and the countdown restarts at 30. The upgrade happens only if UpgradeTower's guard
        // passes.
        m_PrivateData.m_nMonstersKilled++;
        m_nCounterMonsterKilled++;

        if (m_PrivateData.m_nTowerUpgrade < m_nMaxTowerUpgrade) {    //najwyzszy poziom nie estem upgradowalne
            m_PrivateData.m_nMonstersKillToUpgrade--;
            if (m_PrivateData.m_nMonstersKillToUpgrade == 0) {
                UpgradeTower(true);
            }
        }

        if (EventTowerKilledMonster != null) {
            EventTowerKilledMonster(this);
        }
    }

    public void OnClick() {
        // Towers still under construction ignore clicks.
        if (IsActive ) {
            m_COTowerRange.Visible = true;
            GUIMenuTowerSelect.instance.onClickTower(this);
            SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_MENU_TOWER_ACTIVE);
        }
    }

    //from loaded/finishe draging of building tower is drew on towerPlace
    public void DropTowerOnTowerPlace(TowerPlace coTowerPlace)
    {
        // Sets the target place directly instead of through the drag triggers, then drops the
        // tower there and charges for it.
        m_GOClosestTowerPlace = coTowerPlace.gameObject;
        m_COClosestTowerPlace = coTowerPlace;
        OnDropTower(true);
    }


    public virtual void OnDropTower( bool bTakeTowerCost )
	{
        m_PrivateData.m_bIsDraging = false;
        // Ends dragging and hides the red range permanently.
        m_COTowerRangeRed.gameObject.SetActiveRecursively(false);

        // The drop succeeds only on a free place; otherwise the tower destroys itself.
        if (m_GOClosestTowerPlace && m_COClosestTowerPlace.IsFree) {
            SoundManager.instance.PlaySound(SfxDrop);
			
			// Destroys the rigidbody, then snaps the tower to the place centre and lets
			// HelperClass adjust its height.
			Destroy( rigidbody );	
			m_COTransform.position = m_GOClosestTowerPlace.transform.position;			
			m_COClosestTowerPlace.OnDropTower();
			GameStatus.instance.EvDropTower( this );	
			m_COTowerRange.OnClick();
			
			HelperClass.instance.CalcPosY( m_COTransform );
        
			// Only a paid drop adds the trigger sphere collider to the range object and charges
			// the build price.
			if( bTakeTowerCost ) {
                m_COTowerRange.gameObject.AddComponent<SphereCollider>();
                m_COTowerRange.gameObject.collider.isTrigger = true;
				GameStatus.instance.EvBuyTower( this );			
			}
            m_COTowerRange.EvOnDropTower();            
            // A new tower starts its construction animation here; a loaded tower that was already
            // built skips it.
            if (m_PrivateData.m_eTowerState == ETowerState.TOWER_UNDER_CONSTACTION) {
                InitAnimUnderConstraction(true);
            }
            JDAchievements.instance.EvTowerDropped(this);
            TowerManager.instance.EvBuyTower(this);
		} else {			
			KillYourself();
			m_COClosestTowerPlace = null;
			m_GOClosestTowerPlace = null;
		}	

    }

	////TowerLogic indipending
	public void EvEndGame()
	{
		// Closes the tower menu if this tower was selected and disables range-driven shooting for
		// the rest of the game.
		if ( m_COTowerRange.IsSelected ) {
			GUIMenuTowerSelect.instance.onUnselectTower( );
		}
		this.m_COTowerRange.enabled = false;
	}

	//to samo co GENERALS
	public virtual void EvMetGeneral( TowerGeneral coGeneral )
	{
        // Each call multiplies the weapon's range, firing speed, power and slow time by the
        // general's values and raises both influence counts. A repeat call from the same general
        // boosts again even though the list keeps one entry. With range 10 and a general scale of
        // 1.2 the range becomes 12.
        if (!m_vMetGenerals.Contains(coGeneral)) {
            m_vMetGenerals.Add(coGeneral);
        }
		
		coGeneral.NumTowersInfluence++;
        m_COCurrentWeapon.WeaponRange *= coGeneral.COCurrentWeapon._GeneralScaleRange;
		m_COCurrentWeapon.WeaponFiringSpeed *= coGeneral.COCurrentWeapon.WeaponFiringSpeed;
		m_COCurrentWeapon.WeaponMaxPower *= coGeneral.COCurrentWeapon.WeaponMaxPower;
        m_COCurrentWeapon.SlowTime *= coGeneral.COCurrentWeapon.SlowTime;        
	
		m_COTowerRange.Srednica = m_COCurrentWeapon.WeaponRange;
		m_COTowerRange.FadeInOut();
        ////////fxmedals
        m_nNumMetGenerals++;
        if (m_nNumMetGenerals == 1)
        {
            if (m_GOMedals == null)
            {
                // The medal object is created once and reused. It is first placed at the level's
                // offset relative to the tower, then reparented under the eye's parent. Assigning
                // transform.parent keeps the world position, so it stays at that offset while
                // following the visual.
                m_GOMedals = Instantiate(_Order, Vector3.zero, Quaternion.identity) as GameObject;
            }
            m_GOMedals.transform.parent = transform;
            m_GOMedals.transform.localPosition = _OrderLocalPos[m_PrivateData.m_nTowerUpgrade];
            m_GOMedals.transform.parent = m_COTowerAnim.COEyeTransform.parent;
            // During construction the medal stays hidden; the construction finish shows it.
            if (m_PrivateData.m_eTowerState != ETowerState.TOWER_UNDER_CONSTACTION)
            {
                m_GOMedals.SetActiveRecursively(true);
            }else
            {
                m_GOMedals.SetActiveRecursively(false);
            }
        }

    }
	public virtual void EvRemoveGeneral( TowerGeneral coGeneral )
	{
		// Undoes EvMetGeneral by dividing the same four stats, as long as a boost is counted.
		// Range 12 divided by scale 1.2 returns to 10. The medal is hidden once the last boost is
		// gone.
		coGeneral.NumTowersInfluence--;
		if ( m_nNumMetGenerals > 0 ) {
            m_vMetGenerals.Remove(coGeneral);
            m_COCurrentWeapon.WeaponRange /= coGeneral.COCurrentWeapon._GeneralScaleRange;
			m_COCurrentWeapon.WeaponFiringSpeed /= coGeneral.COCurrentWeapon.WeaponFiringSpeed;
			m_COCurrentWeapon.WeaponMaxPower /= coGeneral.COCurrentWeapon.WeaponMaxPower;
            m_COCurrentWeapon.SlowTime /= coGeneral.COCurrentWeapon.SlowTime;
						
			m_COTowerRange.Srednica = m_COCurrentWeapon.WeaponRange;
			m_COTowerRange.FadeInOut();
			m_nNumMetGenerals--;
            if (m_nNumMetGenerals == 0)
            {
                m_GOMedals.SetActiveRecursively(false);
            }
		}
	}
	protected void EvDestroyed()
	{
		// Frees the reload-bar materials if the visual was built, then the construction material
		// instance.
		if (m_COTowerAnim != null)
        {
            for (int i = 0; i < m_COTowerAnim._FiringBar.Length; ++i) {
                m_COTowerAnim._FiringBar[i].OnDestroy();
            }
		}
		Destroy(m_COMaterialBorn);
	}

    //nested class
    [System.Serializable]
    public class FiringBar
    {
        /// <summary>
        /// A reload bar drawn from a sprite sheet of _NumRows x _NumColumns frames. It fills frame
        /// by frame while the weapon reloads and, with a ready texture, loops its frames once the
        /// shot is ready.
        /// </summary>
        public GameObject _FiringBar;
        public Texture2D _LoadingTexture;
        public Texture2D _ReadyTexture;
        public int _NumRows = 1;
        public int _NumColumns = 1;
        public float _AnimReadySpeed = 0.5f;

        /// <summary>
        /// Index of the last frame, i.e. rows x columns - 1.
        /// </summary>
        int m_nTotalFrames;
        Material m_COMaterial;
        float  m_fTimer = 0.0f;
        int    m_nCurrentFrame = 0;
        Vector2 m_vOffset, m_vDeltaOffset;
        bool m_bLoading = true;

        public void Init()
        {
            if (_FiringBar) {
                // The sheet is cut into equal cells of 1/columns by 1/rows in UV space. The bar
                // starts on the last frame of the ready texture and hidden; SetActive shows it.
                m_nTotalFrames = _NumRows * _NumColumns - 1;
                m_vOffset = new Vector2();
                m_vDeltaOffset = new Vector2(1.0f / _NumColumns, 1.0f / _NumRows);

                m_COMaterial = _FiringBar.renderer.material;
                if (_ReadyTexture != null) {
                    m_COMaterial.SetTexture("_MainTex", _ReadyTexture);
                }  
                SetFrame(m_nTotalFrames);
                _FiringBar.SetActiveRecursively(false);
            }
        }

        public void UpdateOffset( TowerWeapon towerWeapon)
        {
            UpdateOffset(towerWeapon.TimeToShootPercent);
        }
        void UpdateLoading(float fPercent)
        {
            // Maps the reload fraction to a frame index. With 2 rows and 4 columns (last index 7)
            // and fraction 0.6, 4.2 rounds to frame 4, which is row 1, column 0, offset (0, 0.5).
            // The offset is only rewritten when the frame changes.
            int nFrame = Mathf.RoundToInt(fPercent * m_nTotalFrames);
            if (nFrame != m_nCurrentFrame) {
                m_nCurrentFrame = nFrame;
                int nRow = m_nCurrentFrame / _NumColumns; //przez ile w dol
                int nColumn = m_nCurrentFrame - (nRow * _NumColumns);   //przez ile w lewo
                m_vOffset.x = m_vDeltaOffset.x * nColumn;
                m_vOffset.y = m_vDeltaOffset.y * nRow;
                m_COMaterial.SetTextureOffset("_MainTex", m_vOffset);
            }
        }
        void UpdateLoaded()
        {
            // Advances one frame every _AnimReadySpeed seconds and wraps to frame 0 after the last
            // one.
            m_fTimer += LogicManager.deltaTime;
            if (m_fTimer >= _AnimReadySpeed) {
                m_fTimer = 0.0f;
                m_nCurrentFrame++;
                if (m_nCurrentFrame > m_nTotalFrames) {
                    m_nCurrentFrame = 0;
                }
                SetFrame(m_nCurrentFrame);
            }
        }
        void SetFrame(int  nFrame)
        {
            m_nCurrentFrame = nFrame;
            // Frames are numbered row by row: the row is frame / columns and the column is what
            // remains.
            int nRow = m_nCurrentFrame / _NumColumns; //przez ile w dol
            int nColumn = m_nCurrentFrame - (nRow * _NumColumns);   //przez ile w lewo
            m_vOffset.x = m_vDeltaOffset.x * nColumn;
            m_vOffset.y = m_vDeltaOffset.y * nRow;
            m_COMaterial.SetTextureOffset("_MainTex", m_vOffset);
        }

        public void UpdateOffset(float fPercent)
        {
            if ( _FiringBar ) {
                // A fraction of 1 or more switches to the ready texture on its last frame;
                // dropping below 1 switches back to the loading texture at frame 0. Each switch
                // happens once per change, guarded by m_bLoading.
                if (fPercent >= 1.0f && m_bLoading) {
                    m_bLoading = false;
                    if (_ReadyTexture != null) {
                        m_COMaterial.SetTexture("_MainTex", _ReadyTexture);
                    }
                    SetFrame(m_nTotalFrames);
                    m_fTimer = 0.0f;
                }
                else if (fPercent < 1.0f && !m_bLoading) {
                    m_bLoading = true;
                    if (_LoadingTexture != null) {
                        m_COMaterial.SetTexture("_MainTex", _LoadingTexture);
                    }
                    SetFrame(0);
                }
                // While loading the frame follows the fraction; when ready, frames loop only if a
                // ready texture is set.
                if (m_bLoading) {
                    UpdateLoading(fPercent);
                }
                else if (_ReadyTexture != null) {
                    UpdateLoaded();
                }
            }
        }
        public void SetActive(bool bActive, TowerWeapon towerWeapon)
        {
            if (_FiringBar) {
                // Showing the bar also syncs it at once to the weapon's current reload state.
                _FiringBar.SetActiveRecursively(bActive);
                if (bActive) {
                    UpdateOffset(towerWeapon);
                }
            }
        }
        public void OnDestroy()
        {
            if (_FiringBar) {
                // renderer.material gave this bar its own material instance, which is destroyed
                // here together with the bar.
                Destroy(m_COMaterial);
            }
        }
    };
    /// <summary>
    /// Order is used by LogicUpdate's dispatch and saved through PrivateData.
    /// </summary>
    public enum ETowerState : int { TOWER_UNDER_CONSTACTION = 0, TOWER_ACTIVE, TOWER_UPGRADING }
    /// <summary>
    /// Decides which monster types CheckTarget accepts and which monster counts the sleep and wake
    /// checks read.
    /// </summary>
    public enum ETowerType : int { TOWER_RED = 0, TOWER_BLUE, TOWER_RED_BLUE }
}

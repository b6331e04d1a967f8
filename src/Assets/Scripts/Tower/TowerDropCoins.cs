using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tower that never fires: each destroyed wave queues one delayed coin drop, and several drops can
/// be pending at once.
/// </summary>
public class TowerDropCoins : Tower
{
    #region Zmienne

    // lista obiektow ze wspolczynnikami czasu kazdego wiezyczki
    List<float> m_vCoins = new List<float>();
    #endregion

    #region Update i delegaty

    // update stanu aktywnego, w poszczegolnym stanie wiezyczki aktualizacje sa inicjowane w podany w _WaitTimeToCreateBullet
    protected override void UpdateStateActive()
    {
        if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
        {
            // Pending timers are frozen while the tower is being dragged.
            if (!IsDraging)
            {
                // Iterates backwards so that RemoveAt(i) does not skip the timer that follows.
                for (int i = m_vCoins.Count - 1; i >= 0; i--)
                {
                    m_vCoins[i] -= LogicManager.deltaTime;

                    if (m_vCoins[i] <= 0)
                    {
                        CreateCoin();
                        m_vCoins.RemoveAt(i);
                    }
                }
            }
        }
    }
    
    public override void Awake()
    {
        base.Awake();

        // Subscribed here and removed in OnDestroy, so a destroyed tower stops receiving wave
        // events.
        GameStatus.EventWaveDestroid += EvWaveDestroid;
    }

    public override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameStatus.EventWaveDestroid -= EvWaveDestroid;
    }

    #endregion

    #region Metody

	// Metoda używana przez watki wieze
    public override void Shoot()
    {

    }

    private void ShootCoin()
    {
        // While upgrading, the wave is ignored and no coin is queued for it.
        if (!m_COTowerAnim.isUpgrading())
        {
            // odpala obiekt z kolejnym frejmem animacji

            // włacza klatkę shootowania
            m_COTowerAnim.onShoot();


            m_vCoins.Add(_WaitTimeToCreateBullet);

        }

    }

    private void CreateCoin()
    {
        int nCoins = (int)(m_COCurrentWeapon.WeaponMaxPower * GameStatus.instance.CurrentMoney);
        // Rounds the truncated amount to the nearest ten, e.g. 0.1 * 347 = 34 becomes 30, and 0.1
        // * 355 = 35 becomes 40.
        int tmp = nCoins % 10;
        if (tmp >= 5)
        {
            nCoins = nCoins + 10 - tmp;
        }
        else
        {
            nCoins -= tmp;
        }

        CoinsManager.instance.CreateCoins(m_COTransform.position + m_COCurrentWeapon.ShootOffset, Vector3.forward, nCoins);
    }

    #region Drag

    // metoda wywolywana jeta twr zostanie zostawiona na planszy
	public override void OnDropTower(bool bTakeTowerCost)
	{
        base.OnDropTower(bTakeTowerCost);

        // Jesli Wieza zostala umieszczona na slocie
        if (m_COClosestTowerPlace)
        {
            m_COTowerRange.gameObject.SetActiveRecursively(false);

            GUICamera.instance.EvBuyTowerDropCoin();

            // dodaje FiringBar
            for (int i = 0; i < m_COTowerAnim._FiringBar.Length; i++)
            {
                m_COTowerAnim._FiringBar[i].SetActive(true, m_COCurrentWeapon);
                m_COTowerAnim._FiringBar[i].UpdateOffset(0f);
            }
        }      
	}
    #endregion

    // metoda wykonywana podczas stworzenia pokemona
    public override void GameStatusTowerSleep()
    {

    }

    // metoda wykonywana podczas wczytywania mapy
    public override void GameStatusTowerWakeUp()
    {

    }

    // sprzedaz
    public override void SellTower()
    {
        base.SellTower();

        GUICamera.instance.EvSellTowerDropCoin();
    }

    #region Delegaty

    // wykonywana podczas odpalenia fali
    protected void EvWaveDestroid(Wave coWave)
    {
        ShootCoin();
    }

    #endregion
    #endregion
}

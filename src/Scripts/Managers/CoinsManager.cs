/*
 * Creates coin objects under one parent by splitting an amount of money into large and normal
 * coins, and raises a static event for every coin created. It also clears or notifies all coins
 * and power-ups held under their parent objects. It saves the coin count and each coin's own state
 * through SecurePrefs, and Load recreates that many coins.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Managers/CoinsManager")]
public class CoinsManager: MonoBehaviour 
{
    public delegate void delegateEvGameObject( GameObject goObject );

    /// <summary>
    /// Raised from EvCreateCoin for each coin made through CreateCoin.
    /// </summary>
    public static event delegateEvGameObject    EventCoinCreated;

    public static CoinsManager                  instance;

    public GameObject                           _LevelCoin;
    public GameObject                           _CoinsParent;
    public GameObject                           _PowerUpsParent;
    public float                                _CoinValue          = 10.0f;
    public float                                _CoinMaxValue       = 100.0f;
    private bool                                m_bStartFinished    = false;

    /// <summary>
    /// True once Start has run.
    /// </summary>
    public bool StartFinished
    {
        get{ return m_bStartFinished; }
    }

    void Awake()
    {
        if (instance != null) Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
        instance = this;
    }
    public void Start()
    {
        m_bStartFinished = true;
    }
	
    public void AddCoin( GameObject goCoin )
    {
        goCoin.transform.parent = _CoinsParent.transform;
    }
    public void AddPowerUp( GameObject goPowerUp )
    {
        goPowerUp.transform.parent = _PowerUpsParent.transform;
    }
    public void RestartStage()
    {
        // Destroy takes effect after the current frame, so the children stay in place while the
        // loop indexes them.
        for( int i = _CoinsParent.transform.GetChildCount()-1; i >= 0; --i )
        {
            Object.Destroy( _CoinsParent.transform.GetChild(i).gameObject );
        }
        for( int i = _PowerUpsParent.transform.GetChildCount()-1; i >= 0; --i )
        {
            Object.Destroy( _PowerUpsParent.transform.GetChild(i).gameObject );
        }
    }
    public void EvEndGame()
    {
    }

    public void EvEndBonusStage()
    {
        for( int i = _CoinsParent.transform.GetChildCount()-1; i >= 0; --i )
        {
            _CoinsParent.transform.GetChild(i).gameObject.GetComponent<Coin>().EvEndBonusStage();
        }
    }

    public float CreateCoins( Vector3 vPos, Vector3 splineDir, float fValue )
    {
        int nNumLargeCoins = 0;

        // Large coins are made only from twice _CoinMaxValue upward, and one fewer than would fit,
        // so at least one max value is left over for normal coins. Example with 100 and 10: 355
        // makes 2 large coins, leaves 155, then makes 15 normal coins and returns 350; the
        // remaining 5 is dropped.
        if( fValue >= _CoinMaxValue * 2.0f )
        {
            nNumLargeCoins = (int)( fValue/_CoinMaxValue ) - 1;
            for( int i = 0; i < nNumLargeCoins; ++i )
            {
                GameObject goCoin       = CreateCoin( vPos );
                Coin CORef              = goCoin.GetComponent<Coin>();
                CORef.SetMoney( _CoinMaxValue );
                CORef.SetSplineDir( splineDir );
            }
            fValue -= nNumLargeCoins * _CoinMaxValue;
        }

        // Below twice the max value, for example 190, the whole amount goes into normal coins: 19
        // coins of 10.
        int nNumCoins           = (int)( fValue / _CoinValue );
        for( int i = 0; i < nNumCoins; ++i )
        {
            GameObject goCoin       = CreateCoin( vPos );
            Coin CORef              = goCoin.GetComponent<Coin>();
            CORef.SetMoney( _CoinValue );
            CORef.SetSplineDir( splineDir );
        }
        // Returns the amount actually paid out, which can be less than fValue.
        return nNumCoins * _CoinValue + nNumLargeCoins * _CoinMaxValue;
    }
    public GameObject CreateCoin( Vector3 vPosition )
    {
        // Spawned with the prefab's local rotation.
        GameObject goCoin = (GameObject)Instantiate( _LevelCoin, vPosition, _LevelCoin.transform.localRotation );
        AddCoin( goCoin );
        EvCreateCoin( goCoin );
        return goCoin;
    }
    public void EvCreateCoin( GameObject goCoin )
    {
        if( EventCoinCreated != null )
            EventCoinCreated.Invoke( goCoin );
    }
    public GameObject CreateCoin()
    {
        return CreateCoin( Vector3.zero );
    }

    public void DeactivateAllCoins()
    {
        for( int i = 0; i < _CoinsParent.transform.childCount; ++i )
        {
            _CoinsParent.transform.GetChild( i ).GetComponent<Coin>().SetActiveTime( 0.0f );
        }
    }

  
    public void SaveGame()
    {
        // The count is stored under "SaveNumCoins" and each coin under "SaveCoin" plus its index,
        // and Load reads them back in the same order.
        SecurePrefs.SetInt( "SaveNumCoins", _CoinsParent.transform.childCount );
        for( int i = 0; i < _CoinsParent.transform.childCount; ++i )
        {
            _CoinsParent.transform.GetChild( i ).gameObject.GetComponent<Coin>().Save( "SaveCoin" + i.ToString() );
        }
    }
    public void Load()
    {
        int numCoins = SecurePrefs.GetInt( "SaveNumCoins", 0 );
        // The count key is removed once it is read, so a second Load without a new save creates no
        // coins.
        SecurePrefs.DeleteKey( "SaveNumCoins" );
        for( int i = 0; i < numCoins; ++i )
        {
            GameObject goCoin = CreateCoin();
            // Each coin is created at the origin and then receives its key through the LoadCoin
            // message.
            goCoin.SendMessage( "LoadCoin", "SaveCoin" + i.ToString() );
        }
    }
}

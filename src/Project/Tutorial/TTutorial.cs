/*
 * Base class for tutorial behaviours. It defines the events a tutorial can react to, and every
 * virtual hook does nothing or returns false until a subclass overrides it. Its two protected
 * helpers turn a power-up or a finished research name into the matching event, and return NOTHING
 * with a logged error when there is no match.
 */
using UnityEngine;

public class TTutorial : MonoBehaviour {

	/// <summary>
	/// Values 0 to 8 are set explicitly. CATCH_POWER_UP and the values after it are numbered
	/// implicitly from 9 upward, so inserting a member above NOTHING shifts the numbers of
	/// everything after it.
	/// </summary>
	public enum ETutorialEvent
    {
		TAKE_METEOR		    = 0,
		TAKE_TORNADO	    = 1,
		TAKE_STORM		    = 2,
		TAKE_SLOW_CLOUD	    = 3,
		TAKE_SHOWER_COIN    = 4,
		TAKE_UPGRADE_ALL_TOWERS = 5,
		TAKE_EARTHQUAKE		= 6,
		TAKE_MONSTER_KILLER	= 7,

        TAKE_COIN			= 8,

		CATCH_POWER_UP,
		
		END_RESEARCH_TOWER_SLOW,
		END_RESEARCH_TOWER_MONEY,
		END_RESEARCH_TOWER_TESLA,
		END_RESEARCH_TOWER_TWIN,
		END_RESEARCH_TOWER_LASER,
		END_RESEARCH_TOWER_GENERAL,
		
		START_STAGE,

		NOTHING,
    };
	
	/// <summary>
	/// Defaults to false; subclasses override it to report that the tutorial is waiting for the
	/// first tower.
	/// </summary>
	public virtual bool IsWaitForFirstTower { get { return false; } }

	//	Use this for initialization
	public virtual void Awake()
	{
	}
	
	//	Use this for initialization
	public virtual void Start()
	{
	}
	
	// Update is called once per frame
	public virtual void Update()
	{
	}

	/// <summary>
	/// Returning false means the event does not start a tutorial step. Subclasses override this to
	/// accept events.
	/// </summary>
	public virtual bool EnableTutorial(ETutorialEvent TutorialEvent)
	{
		return false;
	}

	public virtual void OnGUI()
	{
	}
	
	public virtual void RestartStage()
	{

	}
	
	//-------------------------------------------------------------------------------
	//	Gets tutorial event based on power up.
	//-------------------------------------------------------------------------------
	protected ETutorialEvent GetPowerUpEvent(PowerUpStage.EPowerUp ePowerUp)
	{
		// Each of the eight power-ups listed maps to exactly one TAKE_ event. TAKE_COIN is never
		// produced here.
		switch( ePowerUp )
		{
			case PowerUpStage.EPowerUp.EARTHQUAKE		: return ETutorialEvent.TAKE_EARTHQUAKE;
			case PowerUpStage.EPowerUp.MONEY_RAIN		: return ETutorialEvent.TAKE_SHOWER_COIN;
			case PowerUpStage.EPowerUp.UPGRADE_ALL_TOWERS			: return ETutorialEvent.TAKE_UPGRADE_ALL_TOWERS;
			case PowerUpStage.EPowerUp.METEOR_SHOWER	: return ETutorialEvent.TAKE_METEOR;
			case PowerUpStage.EPowerUp.SLOW_CLOUD		: return ETutorialEvent.TAKE_SLOW_CLOUD;
			case PowerUpStage.EPowerUp.STORM_CLOUD			: return ETutorialEvent.TAKE_STORM;
			case PowerUpStage.EPowerUp.MONSTER_CRASHER	: return ETutorialEvent.TAKE_MONSTER_KILLER;
			case PowerUpStage.EPowerUp.TORNADO			: return ETutorialEvent.TAKE_TORNADO;
			
			// Any other power-up logs an error and falls through to NOTHING, so callers must be
			// ready for that value.
			default:
			Debug.LogError( "Nie obsluzono Power Up - " + ePowerUp );
			break;			
		}		
		
		return ETutorialEvent.NOTHING;
	}

	//-------------------------------------------------------------------------------
	//	Gets tutorial event based on research name.
	//-------------------------------------------------------------------------------
	protected ETutorialEvent GetReasearchEvent(string strName)
	{
		// The match is exact and case-sensitive, so "tower twin" would hit the default branch and
		// yield NOTHING.
		switch(strName)
		{
			case "Tower Twin" : return ETutorialEvent.END_RESEARCH_TOWER_TWIN;
			case "Tower Tesla"	: return ETutorialEvent.END_RESEARCH_TOWER_TESLA;
			case "Tower Slow"	: return ETutorialEvent.END_RESEARCH_TOWER_SLOW;
			case "Tower Laser"	: return ETutorialEvent.END_RESEARCH_TOWER_LASER;
			case "Tower General" : return ETutorialEvent.END_RESEARCH_TOWER_GENERAL;
			case "Tower Drop Coins" : return ETutorialEvent.END_RESEARCH_TOWER_MONEY;
			
			default:
			Debug.LogError( "Nie uwzgledniono tej nazwy w brainie = " + strName);
			break;
		}
		
		return ETutorialEvent.NOTHING;
	}
}

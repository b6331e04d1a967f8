/*
 * A tower place that runs the base drop handling and then activates its linked decoration when
 * that starter component is enabled.
 */
using UnityEngine;

public class TowerPlaceAnim : TowerPlace 
{
    public InteractiveDecoStarter   _DecoStarter;
    private bool                    m_bAnimPlayed                   = false;
	
    public override void OnDropTower()
	{
        base.OnDropTower();
        if( _DecoStarter.enabled ) _DecoStarter.ActivateDeco();
	}
}

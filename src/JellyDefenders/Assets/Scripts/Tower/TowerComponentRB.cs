/*
 * Fires a pair of beams, one red and one blue, from mirrored offsets on the tower to a single
 * point. The damage is applied at once in InitBullet. After that, UpdateMoving only plays a
 * looping texture animation through fade-in, active and fade-out phases, each a third of the
 * active time, and then destroys the bullet. No damage is dealt over time.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tower/TowerBulletLaser")]
public class TowerBulletRB : TowerBulletBase
{
	public int _NumFrames = 4;
	public float _FrameTime = 2.0f;
	public FxManager.EFxId _FxDie;
	public LineRenderer _LineRendererRed;
	public LineRenderer _LineRendererBlue;
	private float m_fBulletActiveTime;
	
	private enum ELaserState
	{
		NOT_ACTIVE,
		FADE_IN,
		ACTIVE,
		FADE_OUT
	};
	
	private ELaserState m_eLaserState = ELaserState.FADE_IN;
	private float m_fTimer;
    private float m_fStateTime;
    private float m_fFrameTimer;
    private int m_nCurrentFrame;
	
	private Vector2 m_vOffset = new Vector2(0.0f, 0.0f);

	public override void Awake()
	{
        base.Awake();
	}
	public override void  UpdateMoving()
	{
        m_fBulletActiveTime -= LogicManager.deltaTime;
		switch(m_eLaserState)
		{
		case ELaserState.NOT_ACTIVE:
			break;
		case ELaserState.FADE_IN:
			UpdateFadeIn();
			break;
		case ELaserState.ACTIVE:
			UpdateActive();
			break;
		case ELaserState.FADE_OUT:
			UpdateFadeOut();
			break;
		}
	}
	public override void LogicLateUpdate()
	{
	}
	
	private void UpdateFadeIn()
	{
        m_fTimer += LogicManager.deltaTime;
		if(m_fTimer < m_fStateTime)
		{
            UpdateFrame();
			m_vOffset.y = (1.0f / _NumFrames) * m_nCurrentFrame;
			_LineRendererRed.material.mainTextureOffset = m_vOffset;
			_LineRendererBlue.material.mainTextureOffset = m_vOffset;
		}
		else
		{
			m_fTimer = m_fStateTime;
			m_eLaserState = ELaserState.ACTIVE;
		}
	}
	private void UpdateActive()
	{
        m_fTimer -= LogicManager.deltaTime;
        if (m_fTimer > 0.0f)
		{
            UpdateFrame();
			m_vOffset.y = (1.0f / _NumFrames) *  m_nCurrentFrame;
			_LineRendererRed.material.mainTextureOffset = m_vOffset;
			_LineRendererBlue.material.mainTextureOffset = m_vOffset;
		}
		else
		{
			m_fTimer = m_fStateTime;
			m_eLaserState = ELaserState.FADE_OUT;
		}
	}
	private void UpdateFadeOut()
	{
        m_fTimer -= LogicManager.deltaTime;
        if (m_fTimer > 0.0f)
		{
            UpdateFrame();
			m_vOffset.y = (1.0f / _NumFrames) * m_nCurrentFrame;
			_LineRendererRed.material.mainTextureOffset = m_vOffset;
			_LineRendererBlue.material.mainTextureOffset = m_vOffset;
		}
		else
		{
			m_fTimer = 0.0f;
			m_eLaserState = ELaserState.NOT_ACTIVE;
			EvDestroy();
		}
	}

	public override float InitBullet(TowerWeapon weapon, Monster monster, Tower tower)
	{
		// Damage and the death effect happen when the bullet is fired, before the beams are even
		// placed.
		if(monster.EvHitByBullet(weapon.WeaponMaxPower) == true)
		{
			tower.EvKillMonster(monster);
		}
		if(_FxDie!=FxManager.EFxId.NONE)
			FxManager.instance.EmitFx(_FxDie, monster.Position);
			
		return InitBullet(weapon, monster.Position, tower);
	}
   
	public override float InitBullet(TowerWeapon weapon, Vector3 target, Tower tower)
	{
		Vector3 moff = weapon.ShootOffset;
		
		m_COParentTower = tower;
		m_fBulletPower = weapon.WeaponMaxPower;
        m_fBulletActiveTime = weapon.BulletActiveTime;

        // Each of the three phases lasts a third of the active time. For example, 1.5 seconds
        // gives 0.5 seconds per phase.
        m_fStateTime = m_fBulletActiveTime / 3;

		m_vStartPos = tower.transform.position + moff;
		m_vDestPos = target;
		_LineRendererRed.SetPosition(0, m_vStartPos);
		_LineRendererRed.SetPosition(1, m_vDestPos);
		
		
		// Only x is negated, in world space. An offset x of 0.3 puts the red beam at +0.3 and the
		// blue beam at -0.3 from the tower. The returned length is measured from the blue start.
		moff.x = moff.x * -1;
		m_vStartPos = tower.transform.position + moff;
		_LineRendererBlue.SetPosition(0, m_vStartPos);
		_LineRendererBlue.SetPosition(1, m_vDestPos);
		
		return ((m_vDestPos - m_vStartPos).magnitude);
	}

    /// <summary>
    /// Frames loop every _FrameTime seconds across all phases and wrap back to 0 after the last
    /// one, unlike the one-shot fade-out of the single laser.
    /// </summary>
    private void UpdateFrame()
    {
        m_fFrameTimer += LogicManager.deltaTime;
        if (m_fFrameTimer >= _FrameTime)
        {
            m_nCurrentFrame++;
            m_fFrameTimer = 0.0f;

            if (m_nCurrentFrame >= _NumFrames)
            {
                m_nCurrentFrame = 0;
            }
        }
    }
    void OnDrawGizmos()
    {
    }
}

/*
 * Spawns the monsters of a wave built from several sub-waves held in _ExtraWaves.
 * InitNumMonsterInWaves must run first. It initializes each sub-wave, totals their counts, splits
 * the wave's reward evenly over that total and picks which spawn index carries the power-up. Each
 * SpawnMonster call then creates one monster at this object's position and configures it from the
 * sub-wave selected by m_nCurrtentAddWave.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Stage/WaveEndless")]
public class WaveEndless : Wave
{
    protected override void SpawnMonster(bool bIsBoss, float fDeltaTime)
    {
        Monster temp;
        float fMonsterScale = 1.0f;

        m_PrivateData.m_vStartPosSpline = m_COTransform.position;
        if (bIsBoss == false)
        {
            temp = MonsterManager.instance.CreateMonster(MonstersToSpawn, m_PrivateData.m_vStartPosSpline, Quaternion.identity);
        }
        else
        {
            GameObject temp1 = (GameObject)Instantiate(MonstersBoss, m_PrivateData.m_vStartPosSpline, Quaternion.identity);
            fMonsterScale = BossArmorScaleParam;
            temp = temp1.GetComponent<Monster>();
            // When the total to spawn is 0, the boss starts its walk animation at the preset
            // entering point rather than at its beginning.
            if (m_PrivateData.m_nTotalMonstersToSpawn == 0)
            {
                temp.SetAnimWalkNormalizedTime(m_fAnimEnteringNormalized);
            }
            else
            {
                temp.SetAnimWalkNormalizedTime(0.0f);
            }
        }

        temp.transform.parent = MonsterManager.instance.transform;
        temp.Spline = _ExtraWaves[m_PrivateData.m_nCurrtentAddWave].COPath;

        if (_ExtraWaves[m_PrivateData.m_nCurrtentAddWave]._FoolMoney == false)
        {
            temp.MonsterDestroyMoney = m_PrivateData.m_fMonsterDestroyMoney;
        }
        else
        {
            // Sub-waves flagged _FoolMoney store the same per-monster share with its sign flipped.
            temp.MonsterDestroyMoney = -m_PrivateData.m_fMonsterDestroyMoney;
        }

        temp.WaveID = m_PrivateData.m_nWaveID;
        // Normal monsters keep a scale of 1, so only bosses multiply the level's extra armor.
        temp.ExtraArmor = Level.instance.GetMonstersExtraArmor()*fMonsterScale;
        if (!bIsBoss)
        {
            temp.ExtraArmorAdditive = _ExtraWaves[m_PrivateData.m_nCurrtentAddWave]._MonsterExtraArmor;
        }
        temp.ParentWave = this;
        temp.IsBoss = bIsBoss;
        if (bIsBoss == false && _ExtraWaves[m_PrivateData.m_nCurrtentAddWave].COMonsterOutAngle != null)
        {
            temp.InitEnterData(_ExtraWaves[m_PrivateData.m_nCurrtentAddWave].COMonsterOutAngle.ForceAndAnge);
        }
        MonsterManager.instance.EvCreateMonster(temp);
        // The current sub-wave is counted down for bosses as well as normal monsters.
        _ExtraWaves[m_PrivateData.m_nCurrtentAddWave].NumMonstersToSpawn--;

        // This is tested before the increment below, so the first monster has spawn index 0. With
        // a chosen index of 3, the fourth spawn gets the power-up.
        if ((PowerUp != null) && (m_PrivateData.m_nTotalMonstersSpawned == m_PrivateData.m_nNumMonsterHavePowerUp))
        {
            temp.GOPowerUp = PowerUp;
        }

        m_PrivateData.m_nTotalMonstersSpawned++;
        // Advancing scale and entry by this frame's delta time starts the monster moving in the
        // frame it appears.
        temp.COScaleFromZero.MyUpdate(fDeltaTime);
        temp.UpdateEntering(fDeltaTime);
    }

    public override void InitNumMonsterInWaves()
    {
        m_PrivateData.m_nTotalMonstersToSpawn = 0;
        for (int i = 0; i < _ExtraWaves.Length; ++i)
        {
            _ExtraWaves[i].Init(m_CODefaultMonsterSpline, 0);
            m_PrivateData.m_nTotalMonstersToSpawn += _ExtraWaves[i].NumMonstersToSpawn;
        }

        m_PrivateData.m_nNumActiveMonsters = m_PrivateData.m_nTotalMonstersToSpawn;

        if (m_PrivateData.m_nTotalMonstersToSpawn > 0)
        {
            // Example: a WaveDestroyMoney of 100 over 8 monsters gives 12.5 each, and the float
            // casts keep the fraction.
            m_PrivateData.m_fMonsterDestroyMoney = (float)WaveDestroyMoney / (float)m_PrivateData.m_nTotalMonstersToSpawn;
        }
        else
        {
            // With no monsters, the full amount is kept instead of dividing by zero.
            m_PrivateData.m_fMonsterDestroyMoney = WaveDestroyMoney;
        }

        if (PowerUp != null)
        {
            // The integer Random.Range excludes its upper bound, so this gives 0 to total minus
            // one, matching the spawn counter tested in SpawnMonster.
            m_PrivateData.m_nNumMonsterHavePowerUp = Random.Range(0, m_PrivateData.m_nTotalMonstersToSpawn);
        }
    }
}

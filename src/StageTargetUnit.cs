/*
 * A stage target whose update only handles death during PLAY: once CheckDeath succeeds it switches
 * to DEATH and deactivates itself. It also provides helpers: an HP-percent threshold test, adding
 * the ally boss to a target list, boss damage scaled by config percentages, and the HP limit at
 * which a boss starts attacking.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageTargetUnit : BaseUnit
{
	public override void UpdateCorutine()
	{
		if(GameDataManager.Instance.m_cGameManager.GetStageState==GameManager.StageState.PLAY)
		{
			if(CheckDeath())
			{
				Action=ActionState.DEATH;
			}
			
			switch(Action)
			{
				case ActionState.DEATH:
					SetAlive(false);
					break;
			}
		}
	}
	
	public override void AttackActionEvent()
	{

	}
	
	protected bool CheckHpPercentCalc(int m_iPercent)
	{
		float m_fHp=GetHp;
		
		float m_fMaxHp=GetMaxHp;
		
		// Example: Hp 30 and MaxHp 120 give 25, which is at or below a threshold of 30, so the
		// method returns true.
		if((m_fHp/m_fMaxHp)*100f<=m_iPercent)
		{
			return true;
		}
		
		return false;
	}
	
	//아군 타워공격가능유무 (기존에 있는 유닛에서 경우를 한개 더늘려서 가능)
	protected void CheckTargetTower(ref List<BaseUnit> TargetList)
	{
		if(GameDataManager.Instance.m_cDefenceControl.GetAllyBoss!=null)
		{
			TargetList.Add(GameDataManager.Instance.m_cDefenceControl.GetAllyBoss);
		}
	}
	
	protected void BossAttack(BaseUnit TargetUnit,int MaxCount)
	{
		float damage=GetDamage;

		if(GameDataManager.Instance.m_bInfinityStageState)
		{
			if(MaxCount==1)
			{
				// MaxCount of exactly 1 picks PERCENT1 and any other value picks PERCENT2.
				// Example: damage 200 with a config value of "150" gives 200*150*0.01 = 300.
				// float.Parse throws if the config text is not numeric.
				damage=damage*float.Parse(GameDataManager.Instance.GameConfig.INFINITY_BOSS_DAMAGE_PERCENT1)*0.01f;
			}
			else
			{
				damage=damage*float.Parse(GameDataManager.Instance.GameConfig.INFINITY_BOSS_DAMAGE_PERCENT2)*0.01f;
			}
		}
		else
		{
			if(MaxCount==1)
			{
				damage=damage*float.Parse(GameDataManager.Instance.GameConfig.STAGE_BOSS_DAMAGE_PERCENT1)*0.01f;
			}
			else
			{
				damage=damage*float.Parse(GameDataManager.Instance.GameConfig.STAGE_BOSS_DAMAGE_PERCENT2)*0.01f;
			}
		}

		TargetUnit.SetHp(damage,this,true,false);
		
	}
	
	//보스가 공격을 나가게 되는 체력제한 
	protected int GetAttackHpPercent()
	{
		if(GameDataManager.Instance.m_bInfinityStageState)
		{
			// In infinity stages the limit is always 100; otherwise the configured text is
			// converted, and the conversion throws if it is not numeric.
			return 100;
		}
		else
		{
			return System.Convert.ToInt32(GameDataManager.Instance.GameConfig.BOSS_ATTACKLIMIT_PERCENT);
		}
	}
}

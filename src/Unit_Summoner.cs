/*
 * A summoner that replaces a normal attack with summoning. On the attack event against a non-boss
 * target, and outside the lobby, it summons only if no tracked summon is alive. The unit code is
 * picked at random from the stage enemies, its stats are scaled by a level-based percent, and it
 * is spawned as an ally at m_Circle. SummonLiveTime then kills that summon after
 * AO_Summoner.m_fValue1 seconds unless it dies or is replaced first. Only one summon is tracked at
 * a time.
 */
using UnityEngine;
using System.Collections;

//소환사 유닛 
public class Unit_Summoner : ShotDistanceUnit
{
	public Transform m_Circle;
	private BaseUnit m_SummonMonster;

	public override void AttackActionEvent()
	{
		//추가 타겟유닛 예외처리(보스몬스터랑 싸울때 아무대응능력이 없을때 )
		if(m_TargetUnit!=null&&m_TargetUnit.m_bBossState==false)
		{
			if(CheckSummonMonster()==false&&m_bLobby==false)
			{
				Summonning();
			}
		}
	}
	
	private void Summonning()
	{
		string summonUnitCode= GetSummonCode();
		int percent=CalcSummonUnitStatusPercent();

		gStruct.UnitInfo m_UnitInfo= CalcUnitInfo(summonUnitCode,percent);

		m_SummonMonster=GameDataManager.Instance.m_cDefenceControl.CreateUnit(summonUnitCode,
		                                                                DefenceGameControl.BaseCamp.Ally,
		                                                                m_UnitInfo,"Ally");

		if(m_SummonMonster!=null)
		{
			// The previous lifetime coroutine is stopped by name before a new one starts; this
			// works because it is also started by name.
			StopCoroutine("SummonLiveTime");
			m_SummonMonster.transform.position=m_Circle.position;
			StartCoroutine("SummonLiveTime");
		}
	}
	
	//스테이지 몬스터들 능력치의 10~20% 사이 
	private int CalcSummonUnitStatusPercent()
	{
		// The int overload of Random.Range excludes 11, so the roll is 0 to 10. Example:
		// m_iUnitLevel 3 with a roll of 5 gives 18.
		int percent =10+m_iUnitLevel+Random.Range(0,11);

		return percent;
	}
	//Ex. bottom_orc 소환시 ,스테이지 몬스터나 내가 상속받은 몹데이터를 토대로 소환
	private gStruct.UnitInfo CalcUnitInfo(string UnitCode,int Percent)
	{
		//아군 친구는 한번 검색해서 찾기
			gStruct.UnitInfo findUnitInfo=GameDataManager.Instance.UseReadyUnitList.Find((m) => m.m_sUnitCode==UnitCode);
		
		//아니라면 특수유닛 검색

		if(findUnitInfo.m_sUnitCode!=UnitCode)
		{

			// A lookup counts as found only when its m_sUnitCode equals UnitCode. Otherwise the
			// next source is tried, in order: ready units, then the special unit, then stage
			// enemies.
			findUnitInfo=GameDataManager.Instance.UseSpecialUnitInfo;
		}
		
		//특수한 유닛도 아니라면 적 몹임
		if(findUnitInfo.m_sUnitCode!=UnitCode)
		{
			findUnitInfo=GameDataManager.Instance.StageEnemyInfos.Find((m) => m.m_sUnitCode==UnitCode);
		}
			
		// Example: attack power "200" at 15 percent becomes "30"; defence and vitality are scaled
		// the same way. float.Parse throws on non-numeric text.
		findUnitInfo.m_sAttackPower=(float.Parse(findUnitInfo.m_sAttackPower)*Percent*0.01f).ToString();
		findUnitInfo.m_sDefencePower=(float.Parse(findUnitInfo.m_sDefencePower)*Percent*0.01f).ToString();
		findUnitInfo.m_sVitalPower=(float.Parse(findUnitInfo.m_sVitalPower)*Percent*0.01f).ToString();

		return findUnitInfo;
	}
	
	private string GetSummonCode()
	{
		// The search starts at a random index and steps forward with wrap-around, skipping entries
		// whose code equals the excluded code.
		int RandomcodeName=Random.Range(0,GameDataManager.Instance.StageEnemyInfos.Count);
		string UnitcodeName=GameDataManager.Instance.StageEnemyInfos[RandomcodeName].m_sUnitCode;

		while(UnitcodeName=="U0000000")
		{
			RandomcodeName=(RandomcodeName+1)%GameDataManager.Instance.StageEnemyInfos.Count;
			UnitcodeName=GameDataManager.Instance.StageEnemyInfos[RandomcodeName].m_sUnitCode;
		}
		return UnitcodeName;
	}
	
	//소환몬스터가 존재하는가 체크
	private bool CheckSummonMonster()
	{
		if(m_SummonMonster==null)
		{
			return false;
		}
		//생존한몬스터있는경우
		if(m_SummonMonster.GetAliveState)
		{
			return true;
		}
		else
		{
			// The dead summon's reference is dropped so the next attack event can summon again.
			m_SummonMonster=null;
			return false;
		}
		
	}
	//유닛 라이브 
	private IEnumerator SummonLiveTime()
	{
		// The summon is captured here, so if a newer summon replaces m_SummonMonster, this
		// coroutine exits without killing either one.
		BaseUnit summon=m_SummonMonster;
		float elapsed=0f;
		while(elapsed<AO_Summoner.m_fValue1)
		{
			if(summon==null||summon!=m_SummonMonster||!summon.GetAliveState)
			{
				yield break;
			}
			yield return null;
			elapsed+=Time.deltaTime;
		}
		// SetDeathEvent is reached only if the same summon is still alive when the time runs out.
		summon.SetDeathEvent();
	} 
}

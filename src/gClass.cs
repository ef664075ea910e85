/*
 * Declares field-only data classes and enums used by other code: unit stats and options, timed
 * condition and buff records, aura and attack-option settings, per-unit bonus values and a
 * key/value string pair. None of the classes holds logic, so any rules on their values are kept by
 * the code that fills and reads them.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDor;

namespace gClass
{
	//여기는 보조 클래스
	public class ConditionState
	{
		public string m_sCode;
		public gConstant.ConditionState State;
		public int m_iLevel;
		public float m_fStartTime;
		public float m_fDelayTime;
		public float m_fLastDamageTime;
		public float m_fDwellTime;
		public float m_fDamage;
		public float m_fPercent;
	}	
	
	public class BaseUnitState
	{
		public int UnitID;
		public string UnitCode;
		public int UnitLevel;
		public int UnitGrade;
		
		public float Damage;
		public float Defence;
		public float MaxHp;
		public float Speed;
		public float AttackDelay;
		public float Distance;
		public int CreateCost;
		public string EquipMark;
		
		/// <summary>
		/// Starts as an empty list, so a new instance never has a null OptionList unless it is
		/// replaced.
		/// </summary>
		public List<gStruct.UnitOption> OptionList = new List<gStruct.UnitOption>();
	}
	
	public class Hero_Aura_State
	{
		public int m_iPercent;
		public GameManager.Elemental TargetUnit;
		public Unit_Buff_Type BuffType;
	}

	public class Unit_Buff_State
	{
		public float m_fStartTime;
		public float m_fDelayTime;
		public Unit_Buff_Type m_BuffType;
		public float m_fBuffValue;
		public Unit_Buff_Code BuffCode;
		public int BuffLevel;
		public float m_fPercent;
		public float m_fValue2;
	}
	
	public class Attack_Option
	{
		public Attack_Option_Type Type;
		public float m_fPercent;
		public float m_fValue1;
		public float m_fValue2;
		public float m_fValue3;
	}
	
	public enum Unit_Buff_Code
	{
		UNIT_PRIEST,  								//성직자	
		UNIT_SHAMAN,  								//샤먼	
		UNIT_BARD,   								//바드	
		UNIT_SHIELDMAGICIAN, 						//실드매지션
		UNIT_BABARIAN, 								//바바리안
		MAIN_CHARACTER
	}
	
	
	public enum Buff_Target_Unit
	{
		SWORD,
		FIST,
		SPEAR,
		ARROW,
		MAGIC,
		ALL,
	}
	
	/// <summary>
	/// Member order fixes each value's int, so inserting a member shifts every member after it.
	/// </summary>
	public enum Unit_Buff_Type
	{
		DAMAGEUP,
		DEFENCEUP,
		MOVESPEEDUP,
		ATTACKSPEEDUP,
		
		ATTACKSPEEDDOWN,
		DAMAGEDOWN,
		DEFENCEDOWN,
		MOVESPEEDDOWN,
		DEFENCEPLUS,
		DEFENCEMINUS,
	}

	/// <summary>
	/// As with the other enums, inserting a member changes the int value of each member after it.
	/// </summary>
	public enum Attack_Option_Type
	{
		ARMOR_PIERCING,
		CRITICAL_ATTACK,
		DODGE,
		KNOCKBACK,
		DEATH,
		
		BOSS_CRITICAL,
		MULTI_TARGET,
		RECOVERY,
		HEAL,
		AREA_ATTACK,
		
		ATTACK_HOOK,
		WOLF_CHANGE,
		ALCHEMIST_CONDITION,
		SUMMONTIME,
		LANCE_CHAGING,
		
		SKILL_HEAL, 
		SKILL_ATTACK,
		DEFENCE_PERCENT
	}

	public class ListString
	{
		public string m_strKey;
		public string m_strValue;
		
		/// <summary>
		/// Both strings start as string.Empty, not null.
		/// </summary>
		public ListString()
		{
			m_strKey = string.Empty;
			m_strValue = string.Empty;
		}
		
		public ListString(string strKey, string strValue)
		{
			m_strKey = strKey;
			m_strValue = strValue;
		}
	}
	
	public class RoyalUnitBuffState
	{
		public DefenceGameControl.RoyalUnitBuff BuffState;
		public int Value;
	}
	
	public class PlusUnitState
	{
		public float m_fAttackValue;
		public float m_fDefneceValue;
		public float m_fVitalValue;
		public float m_fAttackSpeedValue;
		public float m_fMoveSpeedValue;
		public float m_fDistanceValue;
	}
}

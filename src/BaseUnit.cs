/*
 * Runs a combat unit on a horizontal lane, covering stats, taking damage, status conditions,
 * buffs, target search, movement, knockback arcs and the outcome of its attacks. Stats come from a
 * UnitInfo record through SetOriStatus and SetStatus. ResolveUnitOption then turns each option
 * code into an Attack_Option field, or into condition and buff entries that are handed to targets
 * on hit. The Ally or Enemy tag sets facing: allies advance toward +x and enemies toward -x, and
 * every range, knockback and target check mirrors on it. A hit flows TargetAttack, then
 * SingleTargetAttack, MultiTarget or ArearTarget, then AttackDamage, then the target's SetHp,
 * which can end in SetDeathEvent and a delayed SetAlive(false).
 */
using UnityEngine;
using System;
using gClass;
using gStruct;
using System.Collections;
using System.Collections.Generic;

public abstract class BaseUnit : MonoBehaviour
{
    /// <summary>
    /// Set true only by SetAliveEvent and cleared by SetStatus and SetDeathEvent; other units read
    /// it through GetAliveState when deciding whether this unit is still a valid target.
    /// </summary>
    public bool m_bAlive;

    /// <summary>
    /// Also used as the prefix of every condition code this unit creates, so two conditions from
    /// the same unit code and state replace each other on a target instead of stacking.
    /// </summary>
    public string m_sCode;

    /// <summary>
    /// Current HP; SetHp passes every change through ReturnHp, so it stays between 0 and m_sMaxHp.
    /// </summary>
    public float m_sHp;

    public float m_sMaxHp;

    /// <summary>
    /// Raw move speed before buffs; GetUnitSpeed adds percent buffs, applies Freezing, Sturn and
    /// Slow, then scales by 0.01.
    /// </summary>
    public float m_sSpeed;

    /// <summary>
    /// Raw attack value; GetDamage adds damage buffs and rolls the critical options on each read.
    /// </summary>
    public float m_sDamage;

    public float m_sDefence;

    /// <summary>
    /// Raw attack delay; GetAttackDelay applies attack-speed buffs and divides by 10 to get the
    /// seconds that AttackDelay waits.
    /// </summary>
    public float m_sAttackDelay;

    /// <summary>
    /// Raw range; GetDistance multiplies it by 10 into localPosition units, so a value of 12 gives
    /// a range of 120.
    /// </summary>
    public float m_sDistance;

    public int m_sCreateCost;

    /// <summary>
    /// Bosses ignore conditions and knockback arcs, skip the half-HP arc, push their HP to the
    /// in-game UI bar, and end the game through ClearGame when they die.
    /// </summary>
    public bool m_bBossState;

    /// <summary>
    /// Starts false after SetStatus resets boss state; CheckBossMove sets it once, and only from
    /// then does Move let a boss walk.
    /// </summary>
    public bool m_bBossMove;

    /// <summary>
    /// Checked with Contains against gConstant.Mark names, both to exclude M_BOSS units from
    /// CheckBossMove and to match global DAMAGEUP buffs in CheckBuffDamage.
    /// </summary>
    public string m_sMark;

    public int m_iUnitLevel;

    public int m_iGrade;

    /// <summary>
    /// When not Mark.NONE (and m_sMark is not Special), an ally's death is reported to
    /// CountingUnitCount with this value.
    /// </summary>
    public int m_iEquipMark;

    /// <summary>
    /// DEATH and NONE both count as inactive in CheckActionState, which gates damage intake, death
    /// handling, reattacks and conditions.
    /// </summary>
    protected ActionState Action;

    /// <summary>
    /// Cleared by CheckTarget and CheckHealTarget when the target dies or leaves range, and reset
    /// on spawn and on death.
    /// </summary>
    protected BaseUnit m_TargetUnit = null;

    protected UnitHpBar m_HpBar = null;

    /// <summary>
    /// Arc state: ArcMoveSet captures the start time and both end points, and ArcMove reads them
    /// while m_bArcMoveState is true.
    /// </summary>
    protected float m_fArcMoveStartTime;

    protected Vector3 ArcStartPosition;

    protected Vector3 ArcEndPosition;

    protected bool m_bArcMoveState = false;

    /// <summary>
    /// Limits the automatic half-HP knockback arc to one per life; SetAliveEvent clears it on
    /// respawn.
    /// </summary>
    protected bool m_bOnceArcMoveState = false;

    /// <summary>
    /// Arc duration in seconds; ArcMove's interpolation factor reaches 1 when this much time has
    /// passed since the arc started.
    /// </summary>
    protected float journeyTime = 0.5f;

    /// <summary>
    /// One flag per gConstant.ConditionState value, indexed by the enum cast to int; sized in Awake
    /// and read by movement speed and the condition-effect sync.
    /// </summary>
    protected bool[] m_bConditionStateList;

    /// <summary>
    /// Effect objects under the same index as m_bConditionStateList; slots stay null unless
    /// SetConditionEffect fills them, and every reader skips nulls.
    /// </summary>
    protected GameObject[] ConditionEffectList;

    protected Animator m_Animator;

    protected UnitAnimationControl m_AnimatorScripts;

    /// <summary>
    /// Gate for the AttackDelay coroutine: when false, AttackDelay finishes at once without waiting
    /// or calling ReAttack.
    /// </summary>
    protected bool m_bAttackDelayState = false;

    /// <summary>
    /// When true, ReAttack with no valid target leaves the animation state and Action as they are.
    /// </summary>
    public bool m_bLobby = false;

    /// <summary>
    /// Base stats kept by SetOriStatus; the parameterless SetStatus and SettingUnitOption both read
    /// from it, so a unit can be reset to these values at any time.
    /// </summary>
    public BaseUnitState OriState = new BaseUnitState();

    /// <summary>
    /// Active conditions on this unit; SetConditionState keeps at most one entry per m_sCode, and
    /// the condition coroutines remove entries when they end.
    /// </summary>
    protected List<ConditionState> ConditionStateList = new List<ConditionState>();

    /// <summary>
    /// Active buffs on this unit; the damage, speed, defence and delay getters sum the matching
    /// entries on every read, and RemoveBuffState drops each entry after its m_fDelayTime.
    /// </summary>
    protected List<Unit_Buff_State> UnitBuffStateList = new List<Unit_Buff_State>();

    /// <summary>
    /// Every renderer tinted by ChangeSpriteColor; Awake adds the unit's own renderers and
    /// SetConditionEffect adds those of each effect instance.
    /// </summary>
    public List<SpriteRenderer> SpriteRender = new List<SpriteRenderer>();

    public List<int> CreateUnitSlot = new List<int>();

    /// <summary>
    /// Conditions built by ResolveUnitOption; on each hit every entry rolls its own m_fPercent, and
    /// the same instance is handed to the target.
    /// </summary>
    protected List<ConditionState> AttackSetConditionList = new List<ConditionState>();

    /// <summary>
    /// Buffs built by ResolveUnitOption that SetAttackBuffState offers to each hit target.
    /// </summary>
    protected List<Unit_Buff_State> AttackSetBuffList = new List<Unit_Buff_State>();

    /// <summary>
    /// Filled by the OPT00305 to OPT00307 cases, each entry carrying its delay in m_fValue2.
    /// </summary>
    protected List<Unit_Buff_State> SkillSetBuffList = new List<Unit_Buff_State>();

    /// <summary>
    /// True while the red hit flash runs, so hits landing during the 0.2 seconds do not start a
    /// second flash.
    /// </summary>
    protected bool m_bAttackEffectState;

    /// <summary>
    /// Set by OPT00006; while true AttackDamage deals no damage, though knockback, hook,
    /// conditions, buffs and heal in SingleTargetAttack still run.
    /// </summary>
    protected bool m_bAttackDamageState;

    /// <summary>
    /// Set by OPT00005; while true SetConditionState ignores every incoming condition.
    /// </summary>
    protected bool m_bConditionmmunity;

    public int m_iCreateWave;

    /// <summary>
    /// These option slots stay null until ResolveUnitOption fills them, and each use checks for
    /// null, so a missing option just skips its effect.
    /// </summary>
    protected Attack_Option AO_AttackPiecing;

    protected Attack_Option AO_CriticalAttack;

    protected Attack_Option DO_Dodge;

    protected Attack_Option AO_KNOCKBACK;

    protected Attack_Option AO_Death;

    protected Attack_Option AO_BossCritical;

    protected Attack_Option AO_MultiTarget;

    protected Attack_Option DO_Recovery;

    protected Attack_Option AO_Heal;

    protected Attack_Option AO_AreaAttack;

    protected Attack_Option AO_AttackHook;

    /// <summary>
    /// Six additive values from OPT00510, exposed through GetPlustUnitState; nothing in this class
    /// applies them to the stats.
    /// </summary>
    protected PlusUnitState PU_PlusUnitState;

    protected Attack_Option Do_ChangWolf;

    protected Attack_Option AO_AlchemistCondition;

    protected Attack_Option AO_Summoner;

    /// <summary>
    /// Assigned by OPT00308, OPT00309 and OPT00509, so when several of these are in OptionList the
    /// last one processed replaces the others.
    /// </summary>
    protected Attack_Option AO_SkillState;

    protected Attack_Option DO_Defence_Power;

    /// <summary>
    /// A Time.time timestamp rather than a duration; GetFlameDelayTime returns the seconds elapsed
    /// since it was set.
    /// </summary>
    protected float FlameDelayTime;

    // 슬롯 종류 (GameDataManager.BaseUnitInfoList 의 인덱스, 목록에 없는 슬롯은 MULTI)
    public enum SlotType
    {
        SWORD, HAMMER, SPEAR, BOW, MAGIC, MULTI,
        /// <summary>
        /// NONE has the same underlying value as MULTI, so the two cannot be told apart at run
        /// time.
        /// </summary>
        NONE = MULTI,
    }

    public enum ActionState
    {
        MOVE,
        ATTACK,
        DEATH,
        IDLE,
        MESS,
        NONE
    }

    public enum MecanimState
    {
        ALIVE,
        DEATH,
        MESS,
        REATTACK,
        CATCH,
        SKILL,
        BOSSATTACKEND,
        BOSSMOVE,
        LANCECHAGE_1,
        LANCECHAGE_2
    }

    public bool GetAliveState
    {
        get
        {
            return m_bAlive;
        }

        set
        {
            m_bAlive = value;
        }
    }

    public string GetUnitCode
    {
        get
        {
            return m_sCode;
        }
    }

    /// <summary>
    /// Example: speed 200 with a +50 MOVESPEEDUP buff gives 200 + 100 = 300, times 0.01 = 3; Slow
    /// halves that, Freezing or Sturn makes it 0.
    /// </summary>
    public float GetUnitSpeed
    {
        get
        {
            return GetUnitMoveSpeed(m_sSpeed) * 0.01f;
        }
    }

    public float GetDefence
    {
        get
        {
            // Percent defence buffs are applied first, then flat DEFENCEPLUS and DEFENCEMINUS
            // values are added; see CheckUnitDefenec.
            return CheckUnitDefenec(m_sDefence);
        }
    }

    public float GetDistance
    {
        get
        {
            // Scales the raw range into the localPosition units that CheckDistanceInUnit and
            // CheckMoveLimit compare against.
            return m_sDistance * 10;
        }
    }

    public float GetAttackDelay
    {
        get 
        {
            // Example: delay 12 with a 25 ATTACKSPEEDUP buff gives 12 - 3 = 9, divided by 10 = 0.9
            // seconds.
            return CheckUnitAtackDelay(m_sAttackDelay) / 10f;
        }
    }

    public float GetDamage
    {
        get
        {
            // Each read can roll the critical options and show a CRITICAL effect on the current
            // target, so two reads in the same hit may return different values.
            return CheckBuffDamage(m_sDamage);
        }
    }

    public float GetHp
    {
        get
        {
            return m_sHp;
        }
    }

    public float GetMaxHp
    {
        get
        {
            return m_sMaxHp;
        }
    }

    public int GetCreateCost
    {
        get
        {
            return m_sCreateCost;
        }
    }

    public ActionState GetActionState
    {
        get
        {
            return Action;
        }
    }

    public UnitAnimationControl GetAnimationScripts
    {
        get
        {
            return m_AnimatorScripts;
        }
    }

    public Animator GetAnimator
    {
        get
        {
            return m_Animator;
        }
    }

    public int CreateWave
    {
        get
        {
            return m_iCreateWave;
        }
        set
        {
            m_iCreateWave = value;
        }
    }

    public PlusUnitState GetPlustUnitState
    {
        get
        {
            return PU_PlusUnitState;
        }
    }

    /// <summary>
    /// Sizes the per-condition arrays from the enum length and finds the animation controller in
    /// children; subclasses overriding Awake must call this base version first, because every later
    /// method indexes these arrays.
    /// </summary>
    protected virtual void Awake()
    {
        m_bConditionStateList = new bool[Enum.GetValues(typeof(gConstant.ConditionState)).Length];
        ConditionEffectList = new GameObject[Enum.GetValues(typeof(gConstant.ConditionState)).Length];
        ConditionStateList.Clear();
        UnitBuffStateList.Clear();
        AttackSetConditionList.Clear();
        AttackSetBuffList.Clear();
        // When no child has a UnitAnimationControl both animator fields stay null; SetDeathEvent
        // then calls SetAlive(false) at once instead of playing a death animation.
        m_AnimatorScripts = transform.GetComponentInChildren<UnitAnimationControl>();

        if ( m_AnimatorScripts != null )
        {
            m_Animator = m_AnimatorScripts.GetComponent<Animator>();
        }
        // Collects renderers of the unit and all its active children once; children added later
        // are covered only through SetConditionEffect.
        SpriteRender.AddRange(GetComponentsInChildren<SpriteRenderer>());
    }

    /// <summary>
    /// Only stores the parsed base values; the live stats change when SetStatus() is called
    /// afterwards.
    /// </summary>
    public void SetOriStatus(UnitInfo UnitInfo)
    {
        OriState = ConvertUnitInfotoBaseUnitInfo(UnitInfo);
    }

    private BaseUnitState ConvertUnitInfotoBaseUnitInfo(UnitInfo UnitInfo)
    {
        // Numeric fields arrive as strings: float.Parse throws FormatException on text that is not
        // a number and ArgumentNullException on null, while Convert.ToInt32 returns 0 for null.
        return new BaseUnitState
        {
            UnitID = UnitInfo.m_iID,
            UnitCode = UnitInfo.m_sUnitCode,
            UnitLevel = Convert.ToInt32(UnitInfo.m_sUnitLevel),
            UnitGrade = Convert.ToInt32(UnitInfo.m_sGrade),
            Damage = float.Parse(UnitInfo.m_sAttackPower),
            Defence = float.Parse(UnitInfo.m_sDefencePower),
            MaxHp = float.Parse(UnitInfo.m_sVitalPower),
            Speed = float.Parse(UnitInfo.m_sSpeed),
            AttackDelay = float.Parse(UnitInfo.m_sAttackSpeed),
            Distance = float.Parse(UnitInfo.m_sDistance),
            CreateCost = Convert.ToInt32(UnitInfo.m_sCreateCost),
            EquipMark = UnitInfo.EquipMark,
            OptionList = UnitInfo.OptionCodeList
        };
    }

    public void SetStatus()
    {
        SetStatus(OriState);
    }

    /// <summary>
    /// Copies base stats into the live fields, then applies global modifiers in a fixed order; the
    /// unit is left not alive until SetAlive(true) runs SetAliveEvent.
    /// </summary>
    public void SetStatus(BaseUnitState state)
    {
        m_bAlive = false;
        m_bBossState = false;
        m_sCode = state.UnitCode;
        m_sAttackDelay = state.AttackDelay;
        m_sDistance = state.Distance;
        m_sCreateCost = state.CreateCost;
        m_sMark = state.EquipMark;
        m_iUnitLevel = state.UnitLevel;
        m_iGrade = state.UnitGrade;
        // Strengthen flag raises the four core stats by 10%, e.g. MaxHp 200 becomes 220 and Damage
        // 30 becomes 33.
        if (GameDataManager.Instance.m_cGameManager.UnitStrengthenPlug)
        {
            m_sMaxHp = state.MaxHp * 1.1f;
            m_sSpeed = state.Speed * 1.1f;
            m_sDamage = state.Damage * 1.1f;
            m_sDefence = state.Defence * 1.1f;
        }
        else
        {
            m_sMaxHp = state.MaxHp;
            m_sSpeed = state.Speed;
            m_sDamage = state.Damage;
            m_sDefence = state.Defence;
        }
        // HP is filled here before the tag modifiers below; SetAliveEvent later refills it from
        // m_sMaxHp, which by then includes any doubling.
        m_sHp = m_sMaxHp;

        // Allies under this flag double damage and max HP: 220 max HP becomes 440.
        if(tag.Equals("Ally")&&GameDataManager.Instance.m_bInfinityRecoveryItemState)
        {
            m_sDamage *= 2f;
            m_sMaxHp *= 2f;
        }

        // Enemies under this flag deal half damage: 30 becomes 15.
        if(tag.Equals("Enemy")&&GameDataManager.Instance.m_bInfinityRecoveryItemEnemyState)
        {
            m_sDamage /= 2;
        }
    }

    public void SetStatus(UnitInfo UnitInfo)
    {
        SetStatus(ConvertUnitInfotoBaseUnitInfo(UnitInfo));
    }

    /// <summary>
    /// Must run after SetStatus, because several cases read GetDamage and GetUnitCode;
    /// AttackSetConditionList and AttackSetBuffList are cleared only in Awake, so a second call
    /// adds their entries again.
    /// </summary>
    public virtual void SettingUnitOption()
    {
        if (OriState.OptionList != null)
        {
            for (int i = 0; i < OriState.OptionList.Count; i++)
            {
                ResolveUnitOption(OriState.OptionList[i]);
            }
        }
    }

    public void SetConditionEffect(gConstant.ConditionState state, GameObject Effect)
    {
        // The instance is parented under the unit at local zero with unit scale and hidden;
        // CheckConditonEffectState shows it while its condition flag is set.
        GameObject damy = Instantiate(Effect) as GameObject;
        
        damy.transform.parent = transform;
        damy.transform.localScale = Vector3.one;
        damy.transform.localPosition = Vector3.zero;
        ConditionEffectList[Convert.ToInt32(state)] = damy;
        damy.SetActive(false);

        // Passing true also finds inactive renderers, so the hidden effect is tinted along with
        // the unit during hit flashes.
        SpriteRenderer[] Renders = damy.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
        if(Renders.Length > 0) SpriteRender.AddRange(Renders);
    }

    protected void ResolveUnitOption(UnitOption UnitOption)
    {
        // Every case with data splits sValue on '-' and reads the parts by index; too few parts
        // throw IndexOutOfRangeException, and codes not listed here change nothing.
        char[] dilm = { '-' };
        switch(UnitOption.sOptionCode)
        {
            //StatusOption
            case "OPT00001":
                break;
            case "OPT00002":
                break;
            case "OPT00003":
                // The hook chance is fixed at 100, so the roll in SingleTargetAttack is given 100
                // on every hit.
                AO_AttackHook = CreateAttackOptionState(Attack_Option_Type.ATTACK_HOOK,
                    100);
                break;

            //NormalOption
            case "OPT00004":
                break;
            case "OPT00005":
                m_bConditionmmunity = true;
                break;
            case "OPT00006":
                m_bAttackDamageState = true;
                break;

            //AttackOption
            case "OPT00101":
                // Part 0 becomes the ARMOR_PIERCING chance; a successful roll makes AttackDamage
                // ignore the target's defence.
                string[] stringCriticalArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var m_fCritialAttack = float.Parse(stringCriticalArrayData[0]);
                AO_AttackPiecing = CreateAttackOptionState(Attack_Option_Type.ARMOR_PIERCING,
                    m_fCritialAttack);
                break;
            case "OPT00102":
                // Part 0 is the chance and part 1 the damage multiplier in percent, so 150 turns
                // 100 damage into 150.
                string[] stringCriticalAttackArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var m_fPercent = float.Parse(stringCriticalAttackArrayData[0]);
                var m_fValue1 = float.Parse(stringCriticalAttackArrayData[1]);
                AO_CriticalAttack = CreateAttackOptionState(Attack_Option_Type.CRITICAL_ATTACK,
                    m_fPercent, m_fValue1);
                break;
            case "OPT00103":
                string[] stingStopArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                // Part 0 is the chance that SetHp drops an incoming hit entirely.
                var DoPercent = float.Parse(stingStopArrayData[0]);
                DO_Dodge = CreateAttackOptionState(
                    Attack_Option_Type.DODGE,
                    DoPercent);
                break;
            case "OPT00104":
                string[] stringKnockbackArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                // Part 0 is the chance per hit of pushing the target back by GetNucBackDistance.
                var m_fKnockBackPercent = float.Parse(stringKnockbackArrayData[0]);
                AO_KNOCKBACK = CreateAttackOptionState(
                    Attack_Option_Type.KNOCKBACK,
                    m_fKnockBackPercent);
                break;
            case "OPT00105":
                string[] stringDeathArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                // Part 0 is the chance per hit of calling SetDeathEvent on a non-boss target
                // instead of dealing damage.
                var m_fDeathPercent = float.Parse(stringDeathArrayData[0]);
                AO_Death = CreateAttackOptionState(
                    Attack_Option_Type.DEATH,
                    m_fDeathPercent);
                break;
            case "OPT00106":
                string[] stringBossCriticalDataAttay = gFunction.GetSplitString(UnitOption.sValue, dilm);
                // Chance fixed at 100; part 0 is the multiplier in percent, applied only while the
                // current target is a boss.
                var m_fBossPercent = float.Parse(stringBossCriticalDataAttay[0]);
                AO_BossCritical = CreateAttackOptionState(
                    Attack_Option_Type.BOSS_CRITICAL,
                    100, m_fBossPercent);
                break;
            case "OPT00107":
                string[] stringAreaAttackArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                // Part 0 is the chance and part 1 the largest number of extra targets MultiTarget
                // will hit.
                var m_fMultiplePercent = float.Parse(stringAreaAttackArrayData[0]);
                var m_fMultipleTarget = float.Parse(stringAreaAttackArrayData[1]);
                AO_MultiTarget = CreateAttackOptionState(
                    Attack_Option_Type.MULTI_TARGET,
                    m_fMultiplePercent, m_fMultipleTarget);
                break;
            case "OPT00108":
                string[] stringMultipleArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                // Radius is multiplied by 10 to match the GetDistance scale, so a part of 5 gives
                // a radius of 50.
                var m_fAreaAttackValue = float.Parse(stringMultipleArrayData[0]) * 10;
                AO_AreaAttack = CreateAttackOptionState(
                    Attack_Option_Type.AREA_ATTACK,
                    100, m_fAreaAttackValue);
                break;

            //condition
            case "OPT00201":
                // Layout: part 0 chance, part 1 tick interval (dwell), part 2 percent of current
                // GetDamage per tick, part 3 total length (delay); with GetDamage 80 and part 2 of
                // 25 each tick deals 20.
                string[] stringBleedingArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var BleedingPec = float.Parse(stringBleedingArrayData[0]);
                var BleedingTime = float.Parse(stringBleedingArrayData[1]);
                var BleedingDamage = GetDamage * float.Parse(stringBleedingArrayData[2]) * 0.01f;
                var BleedingDealy = float.Parse(stringBleedingArrayData[3]);
                ConditionState cBleeding = CreateConditionState(
                    gConstant.ConditionState.Bleeding, BleedingDealy, 
                    GetUnitCode + gConstant.ConditionState.Bleeding.ToString(), BleedingPec, BleedingTime, BleedingDamage);
                AttackSetConditionList.Add(cBleeding);
                break;
            case "OPT00202":
                // Same layout as Bleeding: chance, tick interval, percent of GetDamage per tick,
                // total length.
                string[] stringFlameArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var FlamePec = float.Parse(stringFlameArrayData[0]);
                var FlameTime = float.Parse(stringFlameArrayData[1]);
                var FlameDamage = GetDamage * float.Parse(stringFlameArrayData[2]) * 0.01f;
                var FlameDealy = float.Parse(stringFlameArrayData[3]);
                ConditionState cFlame = CreateConditionState(
                    gConstant.ConditionState.Flame, FlameDealy,
                    GetUnitCode + gConstant.ConditionState.Flame.ToString(), FlamePec, FlameTime, FlameDamage);
                AttackSetConditionList.Add(cFlame);
                break;
            case "OPT00203":
                // Part 0 is the chance and part 1 the duration, stored as m_fDelayTime, which
                // ConditionStart waits before lifting the freeze.
                string[] stringFreezingArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var FreezingPec = float.Parse(stringFreezingArrayData[0]);
                var FreezingTime = float.Parse(stringFreezingArrayData[1]);
                ConditionState cFreezing = CreateConditionState(
                    gConstant.ConditionState.Freezing, FreezingTime,
                    GetUnitCode + gConstant.ConditionState.Freezing.ToString(), FreezingPec);
                AttackSetConditionList.Add(cFreezing);
                break;
            case "OPT00204":
                // Part 0 is the chance and part 2 the duration that ConditionStart waits before
                // ending the slow.
                string[] stringSlowArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var SlowPec = float.Parse(stringSlowArrayData[0]);
                var SlowTime = float.Parse(stringSlowArrayData[2]);
                ConditionState cSlow = CreateConditionState(
                    gConstant.ConditionState.Slow, SlowTime,
                    GetUnitCode + gConstant.ConditionState.Slow.ToString(), SlowPec);
                AttackSetConditionList.Add(cSlow);
                break;
            case "OPT00205":
                // One chance (part 0) is given to all five conditions built below, and each rolls
                // on its own in SetAttackConditionState, so a single hit can apply several; parts
                // 2, 3, 5, 6 to 8 and 9 to 11 feed Sturn, Freezing, Slow, Flame and Poison.
                string[] stringAlchemistArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var AlchemistPec = float.Parse(stringAlchemistArrayData[0]);
                var AlchemistPer = float.Parse(stringAlchemistArrayData[1]);
                AO_AlchemistCondition = CreateAttackOptionState(
                    Attack_Option_Type.ALCHEMIST_CONDITION,
                    AlchemistPec, AlchemistPer);
                ConditionState cAlSturn = new ConditionState();
                var AlSturnTime = float.Parse(stringAlchemistArrayData[2]);
                cAlSturn = CreateConditionState(
                    gConstant.ConditionState.Sturn, AlSturnTime,
                    GetUnitCode + gConstant.ConditionState.Sturn.ToString(), AlchemistPec);
                AttackSetConditionList.Add(cAlSturn);
                ConditionState cAlFreezing = new ConditionState();
                var AlFreezingTime = float.Parse(stringAlchemistArrayData[3]);
                cAlFreezing = CreateConditionState(
                    gConstant.ConditionState.Freezing, AlFreezingTime,
                    GetUnitCode + gConstant.ConditionState.Freezing.ToString(), AlchemistPec);
                AttackSetConditionList.Add(cAlFreezing);
                ConditionState cAlSlow = new ConditionState();
                var AlSlowTime = float.Parse(stringAlchemistArrayData[5]);
                cAlSlow = CreateConditionState(
                    gConstant.ConditionState.Slow, AlSlowTime,
                    GetUnitCode + gConstant.ConditionState.Slow.ToString(), AlchemistPec);
                AttackSetConditionList.Add(cAlSlow);
                ConditionState cAlFlame = new ConditionState();
                var AlFlameTime = float.Parse(stringAlchemistArrayData[6]);
                var AlFlameDamage = GetDamage * float.Parse(stringAlchemistArrayData[7]) * 0.01f;
                var AlFlameDealy = float.Parse(stringAlchemistArrayData[8]);
                cAlFlame = CreateConditionState(
                    gConstant.ConditionState.Flame, AlFlameDealy,
                    GetUnitCode + gConstant.ConditionState.Flame.ToString(), AlchemistPec, AlFlameTime, AlFlameDamage);
                AttackSetConditionList.Add(cAlFlame);
                ConditionState cAlPoison = new ConditionState();
                var AlPoisonTime = float.Parse(stringAlchemistArrayData[9]);
                var AlPoisonDamage = GetDamage * float.Parse(stringAlchemistArrayData[10]) * 0.01f;
                var AlPoisonDealy = float.Parse(stringAlchemistArrayData[11]);
                cAlPoison = CreateConditionState(
                    gConstant.ConditionState.Poison, AlPoisonDealy,
                    GetUnitCode + gConstant.ConditionState.Poison.ToString(), AlchemistPec, AlPoisonTime, AlPoisonDamage);
                AttackSetConditionList.Add(cAlPoison);
                break;
            case "OPT00206":
                // Part 0 is the chance and part 1 the duration before ConditionStart lifts the
                // stun.
                string[] stringSturnArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var SturnPec = float.Parse(stringSturnArrayData[0]);
                var SturnTime = float.Parse(stringSturnArrayData[1]);
                ConditionState cSturn = CreateConditionState(
                    gConstant.ConditionState.Sturn, SturnTime,
                    GetUnitCode + gConstant.ConditionState.Sturn.ToString(), SturnPec);
                AttackSetConditionList.Add(cSturn);
                break;
            case "OPT00207":
                // Same layout as Bleeding: chance, tick interval, percent of GetDamage per tick,
                // total length.
                string[] stringPoisonArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var PoisonPec = float.Parse(stringPoisonArrayData[0]);
                var PoisnoTime = float.Parse(stringPoisonArrayData[1]);
                var PoisnoDamage = GetDamage * float.Parse(stringPoisonArrayData[2]) * 0.01f;
                var PoisnoDealy = float.Parse(stringPoisonArrayData[3]);
                ConditionState cPoisno = CreateConditionState(
                    gConstant.ConditionState.Poison, PoisnoDealy,
                    GetUnitCode + gConstant.ConditionState.Poison.ToString(), PoisonPec, PoisnoTime, PoisnoDamage);
                AttackSetConditionList.Add(cPoisno);
                break;

            //BuffOption
            case "OPT00301":
                // Part 0 is the chance, part 1 the duration and part 2 a flat defence reduction
                // placed on the hit target; the buff code comes from this unit's code.
                string[] stringDECDEFArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var DEFPercent = float.Parse(stringDECDEFArrayData[0]);
                var DEFTime = float.Parse(stringDECDEFArrayData[1]);
                var DEFDec = float.Parse(stringDECDEFArrayData[2]);
                Unit_Buff_State DefenceDown = CreateBuffState(Unit_Buff_Type.DEFENCEMINUS,
                    DEFTime, DEFDec,
                    gFunction.GetUnitBuffEnum(GetUnitCode), m_iGrade, DEFPercent);
                AttackSetBuffList.Add(DefenceDown);
                break;
            case "OPT00302":
                // The buff lands on the hit target, lowering its attack delay by part 0 percent
                // for part 1 seconds.
                string[] stringASpeedUPArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var SpeedUPPer = float.Parse(stringASpeedUPArrayData[0]);
                var SpeedUPTime = float.Parse(stringASpeedUPArrayData[1]);
                Unit_Buff_State SpeedUp = CreateBuffState(Unit_Buff_Type.ATTACKSPEEDUP,
                    SpeedUPTime, SpeedUPPer, 
                    gFunction.GetUnitBuffEnum(GetUnitCode), m_iGrade);
                AttackSetBuffList.Add(SpeedUp);
                break;
            case "OPT00303":
                // Part 0 is a percent defence cut and part 1 its duration, both placed on the hit
                // target.
                string[] stringDefDownArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var DefDownPer = float.Parse(stringDefDownArrayData[0]);
                var DefDownTime = float.Parse(stringDefDownArrayData[1]);
                Unit_Buff_State DefDown = CreateBuffState(Unit_Buff_Type.DEFENCEDOWN,
                    DefDownTime, DefDownPer,
                    gFunction.GetUnitBuffEnum(GetUnitCode), m_iGrade);
                AttackSetBuffList.Add(DefDown);
                break;
            case "OPT00304":
                string[] stringDefUPArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                // The flat defence granted equals this unit's GetDamage at resolve time; part 0
                // only gives the duration.
                var DefUPPercent = GetDamage;
                var DefUPTime = float.Parse(stringDefUPArrayData[0]);
                Unit_Buff_State DefUP = CreateBuffState(Unit_Buff_Type.DEFENCEPLUS, DefUPTime, 
                    DefUPPercent, gFunction.GetUnitBuffEnum(GetUnitCode), m_iGrade);
                AttackSetBuffList.Add(DefUP);
                break;
            case "OPT00305":
                // Part 0 is the delay stored in m_fValue2, part 1 a percent of GetDamage used as
                // flat defence, part 2 the duration; the same layout follows in the next two cases
                // with percent values.
                string[] stringDefUPSkillArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var SDefUPDelay = float.Parse(stringDefUPSkillArrayData[0]);
                var SDefUPPercent = GetDamage * float.Parse(stringDefUPSkillArrayData[1]) * 0.01f;
                var SDefUPTime = float.Parse(stringDefUPSkillArrayData[2]);
                Unit_Buff_State SDefUP = CreateBuffState(Unit_Buff_Type.DEFENCEPLUS, SDefUPTime,
                    SDefUPPercent, gFunction.GetUnitBuffEnum(GetUnitCode), m_iGrade, 100, SDefUPDelay);
                SkillSetBuffList.Add(SDefUP);
                break;
            case "OPT00306":
                string[] stringMSpeedUPSArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var MSUPSDelay = float.Parse(stringMSpeedUPSArrayData[0]);
                var MSUPSPercent = float.Parse(stringMSpeedUPSArrayData[1]);
                var MSUPSTime = float.Parse(stringMSpeedUPSArrayData[2]);
                Unit_Buff_State MSUPS = CreateBuffState(Unit_Buff_Type.MOVESPEEDUP, MSUPSTime,
                    MSUPSPercent, gFunction.GetUnitBuffEnum(GetUnitCode), m_iGrade, 100, MSUPSDelay);
                SkillSetBuffList.Add(MSUPS);
                break;
            case "OPT00307":
                string[] stringASpeedUPSArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var ASUPSDealy = float.Parse(stringASpeedUPSArrayData[0]);
                var ASUPSPercent = float.Parse(stringASpeedUPSArrayData[1]);
                var ASUPSTime = float.Parse(stringASpeedUPSArrayData[2]);
                Unit_Buff_State ASUPS = CreateBuffState(Unit_Buff_Type.ATTACKSPEEDUP, ASUPSTime,
                    ASUPSPercent, gFunction.GetUnitBuffEnum(GetUnitCode), m_iGrade, 100, ASUPSDealy);
                SkillSetBuffList.Add(ASUPS);
                break;
            case "OPT00308":
                // Chance 100; m_fValue1 holds part 0 and m_fValue2 the skill damage, part 1
                // percent of current GetDamage.
                string[] stringSPecArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var SATTPec = float.Parse(stringSPecArrayData[0]);
                var SATTDamage = GetDamage * float.Parse(stringSPecArrayData[1]) * 0.01f;
                AO_SkillState = CreateAttackOptionState(
                    Attack_Option_Type.SKILL_ATTACK,
                    100, SATTPec, SATTDamage);
                break;
            case "OPT00309":
                // Same layout as SKILL_ATTACK, with m_fValue2 as the heal amount computed from
                // GetDamage.
                string[] stringSHealArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var SHealPec = float.Parse(stringSHealArrayData[0]);
                var SHealDamage = GetDamage * float.Parse(stringSHealArrayData[1]) * 0.01f;
                AO_SkillState = CreateAttackOptionState(
                    Attack_Option_Type.SKILL_HEAL,
                    100, SHealPec, SHealDamage);
                break;

            //DefenceOptioin
            case "OPT00401":
                // Part 0 is the interval in seconds and part 1 the heal percent, read by
                // HpRecovery as m_fValue1 and m_fValue2.
                string[] stringRecoveryArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var RecoveryTime = float.Parse(stringRecoveryArrayData[0]);
                var RecoveryPer = float.Parse(stringRecoveryArrayData[1]);
                DO_Recovery = CreateAttackOptionState(
                    Attack_Option_Type.RECOVERY,
                    100, RecoveryTime, RecoveryPer);
                break;
            case "OPT00402":
                // Stored with chance 100, part 0 in m_fValue1 and part 1 in m_fValue2.
                string[] stringDefPecArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var DefPecPer = float.Parse(stringDefPecArrayData[0]);
                var DefPecTime = float.Parse(stringDefPecArrayData[1]);
                DO_Defence_Power = CreateAttackOptionState(
                    Attack_Option_Type.DEFENCE_PERCENT,
                    100, DefPecPer, DefPecTime);
                break;
            case "OPT00403":
                // Part 0 is the percent of GetDamage that UnitHeal restores to the hit target on
                // each hit.
                string[] stringHealPec = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var HealPecPer = float.Parse(stringHealPec[0]);
                AO_Heal = CreateAttackOptionState(
                    Attack_Option_Type.HEAL,
                    100, HealPecPer);
                break;

            //SpecialOption
            case "OPT00501":
                // Chance 0, part 0 stored in m_fValue1.
                string[] stringSummenArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var SummenTimePer = float.Parse(stringSummenArrayData[0]);
                Attack_Option m_SummenTimeoption = CreateAttackOptionState(
                    Attack_Option_Type.SUMMONTIME,
                    0, SummenTimePer);
                AO_Summoner = m_SummenTimeoption;
                break;
            case "OPT00507":
                break;
            case "OPT00509":
                // Parts 0 and 1 are scaled by 10 into m_fValue1 and m_fValue2, part 2 is stored
                // unscaled in m_fValue3.
                string[] stingLanceChangingArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var LCPer = float.Parse(stingLanceChangingArrayData[0]) * 10;
                var LCDis = float.Parse(stingLanceChangingArrayData[1]) * 10;
                var LCPlus = float.Parse(stingLanceChangingArrayData[2]);
                AO_SkillState = CreateAttackOptionState(
                    Attack_Option_Type.LANCE_CHAGING,
                    100, LCPer, LCDis, LCPlus);
                break;
            case "OPT00510":
                // Six parts in the order attack, defence, vital, move speed, attack speed,
                // distance, stored as PlusUnitState.
                string[] stringPlusArrayData = gFunction.GetSplitString(UnitOption.sValue, dilm);
                var PluATT = float.Parse(stringPlusArrayData[0]);
                var PluDEF = float.Parse(stringPlusArrayData[1]);
                var PluVIT = float.Parse(stringPlusArrayData[2]);
                var PluMOV = float.Parse(stringPlusArrayData[3]);
                var PluRS = float.Parse(stringPlusArrayData[4]);
                var PluDIS = float.Parse(stringPlusArrayData[5]);
                PlusUnitState PlusUnit = CreatePlusUnitValue(
                    PluATT, PluDEF, PluVIT, PluMOV, PluRS, PluDIS);
                PU_PlusUnitState = PlusUnit;
                break;
        }
    }

    public void SetHpBar(UnitHpBar bar)
    {
        m_HpBar = bar;
        
    }

    public UnitHpBar GetHpBar()
    {
        return m_HpBar;
    }

    /// <summary>
    /// A positive amount is damage and a negative amount heals. The result is clamped into 0..max
    /// HP, the HP bars are refreshed, and then either death handling runs or the one-time half-HP
    /// knockback arc starts.
    /// </summary>
    public virtual void SetHp(float m_iDamage, BaseUnit AttackUnit = null, bool m_bUseDefence = true, bool m_bEffectOn = false)
    {
        // Dodge is rolled before anything else, so a dodged call has no effect at all, whether it
        // is a hit, a heal or a condition tick.
        if (DO_Dodge != null && gFunction.PercentCalc(DO_Dodge.m_fPercent))
        {
            GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(UnitEffectControl.BuffEffectType.DODGE, 1f, this);
            return;
        }
        // Hook for subclasses, called on every incoming hit; its return value is not used here.
        ChangeWolf();
        // Units that are dead or despawned take no damage and no healing.
        if (CheckActionState())
        {
            float nowHp = GetHp;
            float RealDamage = 0;
            // A negative amount bypasses defence and the minimum of 1, so -20 raises HP by 20,
            // capped at max HP by ReturnHp.
            if (m_iDamage < 0)
            {
                RealDamage = m_iDamage;
            }
            else if (!m_bUseDefence) {
                if (m_iDamage < 1)
                {
                    RealDamage = 1;
                }
                else
                {
                    RealDamage = m_iDamage;
                }
            }
            else
            {
                RealDamage = GetRealDamage(m_iDamage, m_bUseDefence);
            }

            // Only real damage shows the red flash and, if requested, the floating number; heals
            // show neither.
            if (RealDamage > 0)
            {
                if (GameDataManager.Instance.m_cEffectControl != null && m_bEffectOn) DamageTextEffect(RealDamage);
                StartAttackEffect();
            }

            m_sHp = ReturnHp(nowHp - RealDamage, GetMaxHp);
            if (m_HpBar != null)
            {
                m_HpBar.RefleshHpbar(GetMaxHp, m_sHp);
            }
            // Bosses mirror their HP ratio into the in-game bar for their side, e.g. 300 of 1200
            // sends 0.25.
            if (m_bBossState)
            {
                GameDataManager.Instance.m_cInGameUIControl.SetHpBar(
                    ((tag.Equals(gConstant.Tag.Ally.ToString()))) ? gConstant.Tag.Ally : gConstant.Tag.Enemy,
                        m_sHp / GetMaxHp);
            }

            if (CheckDeath())
            {
                // During the tutorial HP can reach 0 without any death handling, so the unit stays
                // active at 0 HP.
                if (!GameDataManager.Instance.m_bTutorialState)
                {
                    UnitDeathEvent(AttackUnit);
                    SetDeathEvent();
                }
            }
            else if (GetMaxHp / 2 > nowHp && !m_bOnceArcMoveState && !m_bBossState)
            {
                m_bOnceArcMoveState = true;
                SetArcMove();
            }
        }
    }

    protected void UnitDeathEvent(BaseUnit m_AttackUnit)
    {
        if (m_AttackUnit != null)
        {
            if (tag.Equals(gConstant.Tag.Enemy.ToString()))
            {
                switch(m_AttackUnit.GetUnitCode)
                {
                    case "U0000007":break;
                    case "U0000008":break;
                }
            }
        }
    }

    /// <summary>
    /// Subtracts current buffed defence, then floors at 1: 30 damage against 25 defence deals 5,
    /// against 40 defence it deals 1.
    /// </summary>
    protected float GetRealDamage(float m_iDamage, bool UseDefence)
    {
        float RealDamage;
        if (UseDefence)
        {
            RealDamage = m_iDamage - GetDefence;
        }
        else
        {
            RealDamage = m_iDamage;
        }
        if (RealDamage < 1)
        {
            RealDamage = 1;
        }
        return RealDamage;
    }

    /// <summary>
    /// Clamps into 0..max: -15 gives 0, 130 with max 100 gives 100.
    /// </summary>
    protected float ReturnHp(float m_iHp, float m_iMaxHp)
    {
        if (m_iHp < 0)
        {
            return 0;
        }
        
        if (m_iHp > m_iMaxHp)
        {
            return m_iMaxHp;
        }

        return m_iHp;
    }

    /// <summary>
    /// Zero HP counts as dead, so a hit that leaves exactly 0 kills.
    /// </summary>
    protected bool CheckDeath()
    {
        if (GetHp > 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Generic container whose m_fValue fields mean different things per Type; ResolveUnitOption
    /// defines each layout.
    /// </summary>
    public static Attack_Option CreateAttackOptionState(Attack_Option_Type m_Type,
        float Percent, float Value1 = 0, float Value2 = 0, float Value3 = 0)
    {
        return new Attack_Option()
        {
            Type = m_Type,
            m_fPercent = Percent, 
            m_fValue1 = Value1, 
            m_fValue2 = Value2, 
            m_fValue3 = Value3
        };
    }

    /// <summary>
    /// Needs DO_Recovery set. Each cycle waits m_fValue1 seconds and repeats the wait while the
    /// game is paused, so no heal lands during a pause, then heals m_fValue2 percent and shows a
    /// SELF_HEAL effect.
    /// </summary>
    protected IEnumerator HpRecovery()
    {
        while (true)
        {
            do
            {
                yield return new WaitForSeconds(DO_Recovery.m_fValue1);
            } while (GameDataManager.Instance.m_cGameManager.GamePauseFlag);
            GameDataManager.Instance.m_cDefenceControl.Heal(
                this, DO_Recovery.m_fValue2, DefenceGameControl.HealType.PECENT);
            GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(
                UnitEffectControl.BuffEffectType.SELF_HEAL, 1f, this);
        }
    }

    /// <summary>
    /// True only for non-boss enemies while the time-stop or hero-skill-stop flag is on; allies and
    /// bosses never stop here.
    /// </summary>
    protected bool GetEnemyStopFlug()
    {
        if (m_bBossState)
        {
            return false;
        }
        if (tag.Equals(gConstant.Tag.Enemy.ToString()))
        {
            if ( GameDataManager.Instance.m_cGameManager.TimeStopPlug ||
                GameDataManager.Instance.m_cGameManager.HeroSkillStop )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Spawns or despawns the unit. true runs SetAliveEvent, registers a non-boss with the defence
    /// control and plays ALIVE. false unregisters it, hides effects, stops coroutines and hides the
    /// HP bar, and a boss ends the game.
    /// </summary>
    public virtual void SetAlive(bool state)
    {
        // The recovery chance is rolled on each call, and the coroutine is started and stopped by
        // the string name, which is what lets StopCoroutine("HpRecovery") find it.
        if (DO_Recovery != null && gFunction.PercentCalc(DO_Recovery.m_fPercent))
        {
            if (state)
            {
                StartCoroutine("HpRecovery");
            }
            else
            {
                StopCoroutine("HpRecovery");
            }
        }
        if (state)
        {
            // SetAliveEvent runs before registration so the unit is listed with full HP and
            // cleared conditions.
            SetAliveEvent();
            if(!m_bBossState) GameDataManager.Instance.m_cDefenceControl.AliveUnitSetting(this, true);
            if (m_AnimatorScripts != null)
            {
                // The animator object must be active before the ALIVE trigger, or the trigger
                // would not be processed.
                m_AnimatorScripts.gameObject.SetActive(state);
                m_AnimatorScripts.MecanimOnTrigger(MecanimState.ALIVE);
                
            }
        }
        else
        {
            if(!m_bBossState) GameDataManager.Instance.m_cDefenceControl.AliveUnitSetting(this, false);
            if ( m_AnimatorScripts != null )
            {
                m_AnimatorScripts.gameObject.SetActive(state);
            }
            // Setting NONE makes CheckActionState false, so any late hits or reattacks are
            // ignored.
            Action = ActionState.NONE;
            for(int i = 0; i < ConditionEffectList.Length; i++)
            {
                if (ConditionEffectList[i] != null)
                {
                    ConditionEffectList[i].SetActive(false);
                }
            }
            // Stops condition ticks, buff timers, recovery and the hit flash at once;
            // StopBuffEffect is started after this so it is not stopped with them.
            StopAllCoroutines();
            StartCoroutine(StopBuffEffect());
            if (m_bBossState)
            {
                // ClearGame receives true when the dying boss is not tagged Ally.
                GameDataManager.Instance.m_cGameManager.ClearGame(!tag.Equals("Ally"));
            }
        }
        if (m_HpBar != null)
        {
            m_HpBar.gameObject.SetActive(state);
        }
    }

    //when unit die stop buffeffect corutin
    private IEnumerator StopBuffEffect()
    {
        var Count = Enum.GetValues(typeof(UnitEffectControl.BuffEffectType)).Length;
        for (int i = 0; i < Count; i++)
        {
            var name = ((UnitEffectControl.BuffEffectType)i).ToString();
            Transform t;
            // Each active child with that name is hidden, one per 0.01 seconds.
            for (int c = 0; c < transform.childCount; c++)
            {
                t = transform.GetChild(c);
                if (t.name != name || !t.gameObject.activeSelf) continue;
                yield return new WaitForSeconds(0.01f);
                t.gameObject.SetActive(false);
            }
        }
        // One last short wait so the coroutine spans at least one frame after the final hide.
        yield return new WaitForSeconds(0.01f);
    }

    /// <summary>
    /// Stores the current time; the next GetFlameDelayTime measures from here.
    /// </summary>
    protected void SetFlameDelayTime()
    {
        FlameDelayTime = Time.time;
    }

    protected float GetFlameDelayTime()
    {
        return Time.time - FlameDelayTime;
    }

    /// <summary>
    /// Full respawn reset: HP to max, target, arc flags, movement clock and Action back to MOVE,
    /// and all conditions and buffs cleared.
    /// </summary>
    protected void SetAliveEvent()
    {
        m_sHp = m_sMaxHp;
        m_bAlive = true;
        m_TargetUnit = null;
        m_bOnceArcMoveState = false;
        m_bArcMoveState = false;
        FlameDelayTime = Time.time;
        Action = ActionState.MOVE;
        for (int i = 0; i < m_bConditionStateList.Length; i++)
        {
            m_bConditionStateList[i] = false;
        }
        ConditionStateList.Clear();
        UnitBuffStateList.Clear();
        if (m_HpBar != null)
        {
            m_HpBar.Init();
        }
    }

    /// <summary>
    /// Runs once per life, guarded by CheckActionState: marks the unit dead, unregisters it, clears
    /// buff effects and plays DEATH, then despawns after two seconds through DestoryDelay.
    /// </summary>
    public virtual void SetDeathEvent()
    {
        if (CheckActionState())
        {
            Action = ActionState.DEATH;
            GetAliveState = false;
            m_TargetUnit = null;
            // Only allies with an equipped mark that is not Special are reported to the unit
            // counter.
            if ( tag.Equals("Ally") && m_iEquipMark != (int)gConstant.Mark.NONE
                && m_sMark != gConstant.Mark.Special.ToString())
            {
                GameDataManager.Instance.m_cDefenceControl.CountingUnitCount(
                    false, m_iEquipMark, this);
            }
            // Resets the tint, since a hit flash may still be red when death interrupts it.
            ChangeSpriteColor(false);
            GameDataManager.Instance.m_cDefenceControl.AliveUnitSetting(this, false);
            StartCoroutine(StopBuffEffect());


            if (m_AnimatorScripts != null && m_Animator != null)
            {
                // The animator is switched back on if something disabled it, otherwise the DEATH
                // trigger would not play.
                if (!m_Animator.enabled)
                {
                    m_Animator.enabled = true;
                }

                m_AnimatorScripts.MecanimOnTrigger(MecanimState.DEATH);
                // Bosses with an animator do not get the delayed SetAlive(false) here, so they
                // stay until something else despawns them.
                if(!m_bBossState) StartCoroutine(DestoryDelay());
            }
            else
            {
                SetAlive(false);
            }
            
        }
        
    }

    /// <summary>
    /// Gives the death animation two seconds before despawning.
    /// </summary>
    private IEnumerator DestoryDelay()
    {
        yield return new WaitForSeconds(2f);
        SetAlive(false);
    }

    /// <summary>
    /// True for MOVE, ATTACK, IDLE and MESS; false for DEATH and NONE.
    /// </summary>
    public bool CheckActionState()
    {
        if (Action != ActionState.DEATH && Action != ActionState.NONE)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static PlusUnitState CreatePlusUnitValue(
        float m_fAttack, float m_fDefence, float m_fVital, float m_fMoveSpeed,
        float m_fAttackSpeed, float m_fDistance)
    {
        return new PlusUnitState()
        {
            m_fAttackValue = m_fAttack, 
            m_fDefneceValue = m_fDefence, 
            m_fVitalValue = m_fVital, 
            m_fMoveSpeedValue = m_fMoveSpeed, 
            m_fAttackSpeedValue = m_fAttackSpeed, 
            m_fDistanceValue = m_fDistance
        };
    }

    public virtual bool ChangeWolf()
    {
        return false;
    }

    /// <summary>
    /// Nothing moves while the game is paused; a boss moves only after CheckBossMove has set
    /// m_bBossMove.
    /// </summary>
    protected void Move()
    {
        if (!GameDataManager.Instance.m_cGameManager.GamePauseFlag)
        {
            if (!m_bBossState)
            {
                RealMove();
            }
            else if (m_bBossMove)
            {
                RealMove();
            }
        }
    }

    /// <summary>
    /// Starts a non-M_BOSS boss walking, once, when HP drops below half or fewer than 90 seconds
    /// remain, e.g. max time 300 and play time 215 leaves 85.
    /// </summary>
    public void CheckBossMove()
    {
        if (CheckActionState() && !m_sMark.Contains(gConstant.Mark.M_BOSS.ToString()))
        {
            if (GetMaxHp / 2f > GetHp || GameDataManager.Instance.m_cGameManager.GetGameMaxTime
                - GameDataManager.Instance.m_cGameManager.GetGamePlayTime < 90f)
            {
                if (!m_bBossMove && m_bBossState)
                {
                    GameDataManager.Instance.m_cInGameUIControl.SetBossEffect();
                    GetAnimationScripts.MecanimOnTrigger(MecanimState.ALIVE);
                    m_bBossMove = true;
                }
            }
        }
    }

    /// <summary>
    /// Distance = seconds since FlameDelayTime × GetUnitSpeed × 0.5, in world space; with 0.02 s
    /// elapsed and speed 3 the unit moves 0.03, so callers that reset the timestamp each step get a
    /// per-step move.
    /// </summary>
    protected void RealMove()
    {
        if (CheckMoveLimit())
        {
            float fTime = 0.5f;
            if (tag.Equals(gConstant.Tag.Ally.ToString()))
            {
                transform.Translate(Vector3.right * GetFlameDelayTime() * GetUnitSpeed * fTime, Space.World);
            }
            else
            {
                transform.Translate(Vector3.left * GetFlameDelayTime() * GetUnitSpeed * fTime, Space.World);
            }
        }
    }

    /// <summary>
    /// Stops movement once the unit's range reaches the opposite side's x bound (320 for allies,
    /// -320 for enemies): an ally at x 250 with GetDistance 100 gives |250 - 320| - 100 = -30 and
    /// stops.
    /// </summary>
    protected bool CheckMoveLimit()
    {
        float Limit = 0;
        if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            if (Mathf.Abs(transform.localPosition.x - 320) - GetDistance < Limit)
            {
                return false;
            }
        }
        else
        {
            if (Mathf.Abs(transform.localPosition.x - (-320)) - GetDistance < Limit)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Knocks a non-boss 0.08 world units back toward its own side, clamped at ±320, then starts an
    /// arc to that point.
    /// </summary>
    public void SetArcMove()
    {
        if (!m_bBossState)
        {
            Vector3 FinalPoint = transform.position;
            float RealKnockBack = 0.08f;
            if (tag.Equals(gConstant.Tag.Ally.ToString()))
            {
                float RealPosition = transform.position.x - RealKnockBack;
                if (RealPosition < -320)
                {
                    RealPosition = -320;
                }
                FinalPoint = new Vector3(RealPosition, transform.position.y, transform.position.z);
            }
            else
            {
                float RealPosition = transform.position.x + RealKnockBack;
                if (RealPosition > 320)
                {
                    RealPosition = 320;
                }
                FinalPoint = new Vector3(RealPosition, transform.position.y, transform.position.z);
            }
            ArcMoveSet(transform.position, FinalPoint);
        }
    }

    /// <summary>
    /// Moves a non-boss along an arc to the given point; used for knockback and hook pulls.
    /// </summary>
    public void SetArcMove(Vector3 ArcEndPosition)
    {
        if (!m_bBossState)
        {
            ArcMoveSet(transform.position, ArcEndPosition);
        }
    }

    /// <summary>
    /// Requests made while an arc is already running are dropped, so the first arc always finishes.
    /// </summary>
    protected void ArcMoveSet(Vector3 m_Start, Vector3 m_End)
    {
        if (!m_bArcMoveState)
        {
            m_fArcMoveStartTime = Time.time;
            ArcStartPosition = m_Start;
            ArcEndPosition = m_End;
            m_bArcMoveState = true;
        }
    }

    /// <summary>
    /// Must be called repeatedly while m_bArcMoveState is true. The pivot sits 0.01 below the
    /// midpoint, and slerping the two offsets around it bends the path into a curve; Vector3.Slerp
    /// clamps the factor to 1 after journeyTime, so the end point is reached and snapped.
    /// </summary>
    protected void ArcMove()
    {
        var center = (ArcStartPosition + ArcEndPosition) * 0.5f;
        center -= new Vector3(0, 0.01f, 0);
        var riCenter = ArcStartPosition - center;
        var reCenter = ArcEndPosition - center;
    
        var D = (Time.time - m_fArcMoveStartTime) / journeyTime;

        transform.position = Vector3.Slerp(riCenter, reCenter, D);
        transform.position += center;
        
        if (Mathf.Abs(transform.position.x - ArcEndPosition.x) < 0.001f)
        {
            transform.position = ArcEndPosition;
            m_bArcMoveState = false;
        }
    }

    /// <summary>
    /// True when the target is within the range on the x axis and not behind the unit; an ally at x
    /// 100 with range 120 reaches an enemy at x 200 but not one at x 90.
    /// </summary>
    protected bool CheckDistanceInUnit(BaseUnit m_Target, float m_Distance)
    {
        if (Mathf.Abs(transform.localPosition.x - m_Target.transform.localPosition.x) < m_Distance)
        {
            if(tag.Equals(gConstant.Tag.Ally.ToString()))
            {
                if(transform.localPosition.x > m_Target.transform.localPosition.x)
                {
                    return false;
                }
            }
            if (tag.Equals(gConstant.Tag.Enemy.ToString()))
            {
                if (transform.localPosition.x < m_Target.transform.localPosition.x)
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Besides answering, clears m_TargetUnit when the target is dead or out of range, so the next
    /// search can pick a new one.
    /// </summary>
    protected bool CheckTarget()
    {
        if (m_TargetUnit == null)
        {
            return false;
        }
        else
        {
            if (m_TargetUnit.GetAliveState)
            {
                if (CheckDistanceInUnit(m_TargetUnit, GetDistance))
                {
                    return true;
                }
                else
                {
                    m_TargetUnit = null;
                    return false;
                }
            }
            else
            {
                m_TargetUnit = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Like CheckTarget but with a given range, and it also drops a target that is back at full HP.
    /// </summary>
    protected bool CheckHealTarget(float m_fHealDistance)
    {
        if (m_TargetUnit == null)
        {
            return false;
        }
        else
        {
            if (m_TargetUnit.GetAliveState)
            {
                if (CheckDistanceInUnit(m_TargetUnit, m_fHealDistance))
                {
                    if (m_TargetUnit.GetMaxHp <= m_TargetUnit.GetHp)
                    {
                        m_TargetUnit = null;
                        return false;
                    }
                    return true;
                }
                else
                {
                    m_TargetUnit = null;
                    return false;
                }
            }
            else
            {
                m_TargetUnit = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Returns null both when the current target is still valid and when nothing is found, so
    /// callers keep m_TargetUnit in the first case. Otherwise it picks a random enemy in range, or
    /// falls back to the opposing boss.
    /// </summary>
    protected BaseUnit SearchTargetUnit(float m_fDistance)
    {
        if (!CheckTarget())
        {
            List<BaseUnit> m_DUList = DistanceEnemyTargetCheck(m_fDistance);
            if (m_DUList.Count > 0)
            {
                int IndexTarget = UnityEngine.Random.Range(0, m_DUList.Count);
                return m_DUList[IndexTarget];
            }
            else
            {
                return CheckBossTowerDistance();
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same as SearchTargetUnit over the unit's own side, with no boss fallback.
    /// </summary>
    protected BaseUnit SearchAllyTargetUnit(float m_fDIstance)
    {
        if (!CheckTarget())
        {
            List<BaseUnit> m_DUList = DistanceAllyTargetCheck(m_fDIstance);
            if (m_DUList.Count > 0)
            {
                int IndexTarget = UnityEngine.Random.Range(0, m_DUList.Count);
                return m_DUList[IndexTarget];
            }
        }
        
        return null;
        
    }

    /// <summary>
    /// Picks a random damaged ally in range; if the alive list holds this unit it passes both
    /// filters at distance 0 and can pick itself.
    /// </summary>
    protected BaseUnit SearchHealTargetUnit(float m_fDistance)
    {
        if (!CheckHealTarget(m_fDistance))
        {
            List<BaseUnit> m_DUList = DistanceAllyTargetCheck(m_fDistance).FindAll(m => m.GetMaxHp > m.GetHp);
            if (m_DUList.Count > 0)
            {
                int IndexTarget = UnityEngine.Random.Range(0, m_DUList.Count);
                return m_DUList[IndexTarget];
            }
        }

        return null;
    }

    /// <summary>
    /// CheckBuffCode returns true when a unit has no buff with that code, so this returns the first
    /// ally in range, other than itself, that lacks the buff, or null.
    /// </summary>
    protected BaseUnit SearchAllyBuffTargetUnit(Unit_Buff_Code Code)
    {
        BaseUnit Target = null;
        List<BaseUnit> m_DUList = DistanceAllyTargetCheck(GetDistance);
        for(int i = 0; i < m_DUList.Count; i++)
        {
            if (m_DUList[i].CheckBuffCode(Code))
            {
                if (m_DUList[i] != this)
                {
                    Target = m_DUList[i];
                    break;
                }
            }
        }
        return Target;
    }

    /// <summary>
    /// Reads the other side's alive list and keeps units that are ahead and within the given range.
    /// </summary>
    protected List<BaseUnit> DistanceEnemyTargetCheck(float m_fDistance)
    {
        // Getting Target List
        List<BaseUnit> m_Memlist, m_DUList;
        if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            m_Memlist = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(
                DefenceGameControl.BaseCamp.Enemy);
        }
        else
        {
            m_Memlist = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(
                DefenceGameControl.BaseCamp.Ally);
        }

        m_DUList = m_Memlist.FindAll(m => TargetLimit(m) && CheckDistanceInUnit(m, m_fDistance));
        return m_DUList;
    }

    /// <summary>
    /// Reads this side's alive list with the same ahead-and-in-range filter.
    /// </summary>
    protected List<BaseUnit> DistanceAllyTargetCheck(float m_fDistnace)
    {
        List<BaseUnit> m_Memlist, m_DUList;
        if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            m_Memlist = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(
            DefenceGameControl.BaseCamp.Ally);
        }
        else
        {
            m_Memlist = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(
                DefenceGameControl.BaseCamp.Enemy);
        }
            
        m_DUList = m_Memlist.FindAll(m => TargetLimit(m) && CheckDistanceInUnit(m, m_fDistnace));
        return m_DUList;
    }

    /// <summary>
    /// Ahead means greater or equal x for allies and less or equal x for enemies, so a unit at the
    /// same x passes.
    /// </summary>
    protected bool TargetLimit(BaseUnit unit)
    {
        if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            if (transform.localPosition.x <= unit.transform.localPosition.x)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (transform.localPosition.x >= unit.transform.localPosition.x)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Returns the opposing boss only when one exists and is within GetDistance in front of this
    /// unit.
    /// </summary>
    protected BaseUnit CheckBossTowerDistance()
    {
        if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            if (GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss == null)
            {
                return null;
            }
            if (CheckDistanceInUnit(
                GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss, GetDistance))
            {
                return GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss;
            }
        }
        else
        {
            if (GameDataManager.Instance.m_cDefenceControl.GetAllyBoss == null)
            {
                return null;
            }

            if (CheckDistanceInUnit(
                GameDataManager.Instance.m_cDefenceControl.GetAllyBoss, GetDistance))
            {
                return GameDataManager.Instance.m_cDefenceControl.GetAllyBoss;
            }
        }
        return null;
    }

    /// <summary>
    /// Only raises the flag that lets the AttackDelay coroutine wait and reattack.
    /// </summary>
    public virtual void SettingAttackDelay()
    {
        if (!m_bAttackDelayState)
        {
            m_bAttackDelayState = true;
        }

    }

    /// <summary>
    /// Started by subclasses; after GetAttackDelay seconds a unit that is still active calls
    /// ReAttack.
    /// </summary>
    protected virtual IEnumerator AttackDelay()
    {
        if (m_bAttackDelayState)
        {
            yield return new WaitForSeconds(GetAttackDelay);
            if (CheckActionState())
            {
                ReAttack();
            }
        }
    }

    /// <summary>
    /// With a valid target the REATTACK trigger fires; otherwise, outside the lobby, the unit drops
    /// its target state, plays BOSSATTACKEND for a standing boss or ALIVE for others, and resumes
    /// moving.
    /// </summary>
    protected void ReAttack()
    {
        if (CheckTarget())
        {
            m_AnimatorScripts.MecanimOnTrigger(MecanimState.REATTACK);
        }
        else if(!m_bLobby)
        {
            m_AnimatorScripts.MecanimTargetState(false, false);
            if (m_bBossState && !m_bBossMove)
            {
                m_AnimatorScripts.MecanimOnTrigger(MecanimState.BOSSATTACKEND);
            }
            else 
            {
                m_AnimatorScripts.MecanimOnTrigger(MecanimState.ALIVE);
            }
            Action = ActionState.MOVE;
        }
    }

    /// <summary>
    /// Any tag other than Ally is treated as the Enemy side.
    /// </summary>
    public string GetEnemyTag()
    {
        if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            return gConstant.Tag.Enemy.ToString();
        }
        else
        {
            return gConstant.Tag.Ally.ToString();
        }
    }

    public string GetAllyTag()
    {
        if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            return gConstant.Tag.Ally.ToString();
        }
        else
        {
            return gConstant.Tag.Enemy.ToString();
        }
    }

    /// <summary>
    /// Random offset of 0.08 to 0.18 on x, negative for an attacking ally; SingleTargetAttack
    /// subtracts it from the target's position, which pushes the target away from the attacker, and
    /// Reverse flips the sign.
    /// </summary>
    public Vector3 GetNucBackDistance(bool Reverse = false)
    {
        if (Reverse)
        {
            if (tag.Equals(gConstant.Tag.Ally.ToString()))
            {
                return new Vector3(UnityEngine.Random.Range(0.08f, 0.18f), 0, 0);
            }
            else
            {
                return new Vector3(UnityEngine.Random.Range(-0.08f, -0.18f), 0, 0);
            }
        }
        else
        {
            if (tag.Equals(gConstant.Tag.Ally.ToString()))
            {
                return new Vector3(UnityEngine.Random.Range(-0.08f, -0.18f), 0, 0);
            }
            else
            {
                return new Vector3(UnityEngine.Random.Range(0.08f, 0.18f), 0, 0);
            }
        }
        
    }

    /// <summary>
    /// Percent buffs are added first, then for allies the global DAMAGEUP entries whose target type
    /// appears in m_sMark, then the critical multipliers; 100 damage with +30 and -10 buffs gives
    /// 120.
    /// </summary>
    protected float CheckBuffDamage(float Damage)
    {
        float Real = Damage;
        //increateDamage 
        var IDE = UnitBuffStateList.FindAll(m => m.m_BuffType == Unit_Buff_Type.DAMAGEUP
            || m.m_BuffType == Unit_Buff_Type.DAMAGEDOWN);
        float IDTPer = 0;
        for (int i = 0; i < IDE.Count; i++)
        {
            if (IDE[i].m_BuffType == Unit_Buff_Type.DAMAGEUP)
            {
                IDTPer += IDE[i].m_fBuffValue;
            }
            else if(IDE[i].m_BuffType == Unit_Buff_Type.DAMAGEDOWN)
            {
                IDTPer -= IDE[i].m_fBuffValue;
            }
        }
        Real += Damage * IDTPer * 0.01f;

        // Global buffs stack additively with the unit's own percent buffs, each taken from the
        // unbuffed damage.
        if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            var IDHE = GameDataManager.Instance.m_cDefenceControl.GetUnitBuffList.FindAll(
                m => m.BuffType == Unit_Buff_Type.DAMAGEUP);
            for (int i = 0; i < IDHE.Count; i++)
            {
                if (m_sMark.Contains(gFunction.GetTypeString(IDHE[i].TargetUnit.ToString())))
                {
                    Real += Damage * IDHE[i].m_iPercent * 0.01f;
                }
            }
        }

        //atttack_option Type
        if (AO_CriticalAttack != null)
        {
            if (gFunction.PercentCalc(AO_CriticalAttack.m_fPercent))
            {
                // The critical multiplier is a percent of the running value: 120 with m_fValue1
                // 150 becomes 180; the boss critical below is applied after it, so both can
                // multiply the same hit.
                Real = Real * AO_CriticalAttack.m_fValue1 * 0.01f;
                if (m_TargetUnit != null)
                    GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(
                        UnitEffectControl.BuffEffectType.CRITICAL, 1f, m_TargetUnit);
            }
        }

        if (AO_BossCritical != null)
        {
            if (gFunction.PercentCalc(AO_BossCritical.m_fPercent))
            {
                if (m_TargetUnit != null)
                {
                    if (m_TargetUnit.m_bBossState)
                    {
                        Real = Real * AO_BossCritical.m_fValue1 * 0.01f;
                    }
                }
            }
        }
        return Real;
    }

    /// <summary>
    /// Percent buffs are summed first, then Freezing or Sturn force 0 and Slow halves; Freezing and
    /// Sturn win over Slow.
    /// </summary>
    protected float GetUnitMoveSpeed(float Speed)
    {
        float RealSpeed = Speed;
        var MVB = UnitBuffStateList.FindAll(m => m.m_BuffType == Unit_Buff_Type.MOVESPEEDUP
        || m.m_BuffType == Unit_Buff_Type.MOVESPEEDDOWN);
        float TotalPer = 0;
        for (int i = 0; i < MVB.Count; i++)
        {
            if (MVB[i].m_BuffType == Unit_Buff_Type.MOVESPEEDUP)
            {
                TotalPer += MVB[i].m_fBuffValue;
            }
            else if (MVB[i].m_BuffType == Unit_Buff_Type.MOVESPEEDDOWN)
            {
                TotalPer -= MVB[i].m_fBuffValue;
            }
        }
        RealSpeed += Speed * TotalPer * 0.01f;
        
        //conditinal
        if (m_bConditionStateList[Convert.ToInt32(gConstant.ConditionState.Freezing)] ||
            m_bConditionStateList[Convert.ToInt32(gConstant.ConditionState.Sturn)])
        {
            RealSpeed = 0;
        }
        else if (m_bConditionStateList[Convert.ToInt32(gConstant.ConditionState.Slow)])
        {
            RealSpeed /= 2;
        }
        
        return RealSpeed;
    }

    /// <summary>
    /// Example: defence 50 with DEFENCEUP 20 and DEFENCEDOWN 10 gives 55, then DEFENCEPLUS 15 gives
    /// 70; flat values are not scaled by the percent buffs.
    /// </summary>
    protected float CheckUnitDefenec(float Defence)
    {
        float RealDefence = Defence;
        var DEB = UnitBuffStateList.FindAll(m => m.m_BuffType == Unit_Buff_Type.DEFENCEDOWN
        || m.m_BuffType == Unit_Buff_Type.DEFENCEUP);
        float TotalPer = 0;
        for (int i = 0; i < DEB.Count; i++)
        {
            if (DEB[i].m_BuffType == Unit_Buff_Type.DEFENCEUP)
            {
                TotalPer += DEB[i].m_fBuffValue;
            }
            else if (DEB[i].m_BuffType == Unit_Buff_Type.DEFENCEDOWN)
            {
                TotalPer -= DEB[i].m_fBuffValue;
            }
        }
        RealDefence += Defence * TotalPer * 0.01f;

        //micro def
        var Reverse = UnitBuffStateList.FindAll(
            m => m.m_BuffType == Unit_Buff_Type.DEFENCEPLUS ||
                m.m_BuffType == Unit_Buff_Type.DEFENCEMINUS);
        float TotalMicroDef = 0;
        for (int i = 0; i < Reverse.Count; i++)
        {
            if (Reverse[i].m_BuffType == Unit_Buff_Type.DEFENCEPLUS)
            {
                TotalMicroDef += Reverse[i].m_fBuffValue;
            }
            else if (Reverse[i].m_BuffType == Unit_Buff_Type.DEFENCEMINUS)
            {
                TotalMicroDef -= Reverse[i].m_fBuffValue;
            }
        }
        RealDefence += TotalMicroDef;
        return RealDefence;
    }

    /// <summary>
    /// Attack speed buffs work inverted: ATTACKSPEEDUP shortens the delay and ATTACKSPEEDDOWN
    /// lengthens it, e.g. 10 with a 20 speed-up becomes 8.
    /// </summary>
    protected float CheckUnitAtackDelay(float AttackDelay)
    {
        float RealAttackDelay = AttackDelay;
        var ADB = UnitBuffStateList.FindAll(m => m.m_BuffType == Unit_Buff_Type.ATTACKSPEEDUP
        || m.m_BuffType == Unit_Buff_Type.ATTACKSPEEDDOWN);
        float TotalPer = 0;
        for (int i = 0; i < ADB.Count; i++)
        {
            if (ADB[i].m_BuffType == Unit_Buff_Type.ATTACKSPEEDUP)
            {
                TotalPer -= ADB[i].m_fBuffValue;
            }
            else if (ADB[i].m_BuffType == Unit_Buff_Type.ATTACKSPEEDDOWN)
            {
                TotalPer += ADB[i].m_fBuffValue;
            }
        }
        RealAttackDelay += AttackDelay * TotalPer * 0.01f;
        return RealAttackDelay;
    }

    /// <summary>
    /// Shows the number as a floating label at the unit's world position.
    /// </summary>
    protected void DamageTextEffect(float m_iDamage)
    {
        if (GameDataManager.Instance.m_cEffectControl != null && m_iDamage > 0)
            GameDataManager.Instance.m_cEffectControl.SetLabelEffect(transform.position, m_iDamage.ToString());
    }

    /// <summary>
    /// The flag keeps overlapping hits from stacking flashes; the running flash clears it when
    /// done.
    /// </summary>
    protected void StartAttackEffect()
    {
        if (!m_bAttackEffectState)
        {
            m_bAttackEffectState = true;
            StartCoroutine(AttackEfffect());
        }
    }

    /// <summary>
    /// Tints red for 0.2 seconds, then restores white and frees the flag.
    /// </summary>
    protected IEnumerator AttackEfffect()
    {
        ChangeSpriteColor(true);
        yield return new WaitForSeconds(0.2f);
        ChangeSpriteColor(false);
        m_bAttackEffectState = false;
    }

    /// <summary>
    /// Sets plain red or plain white, so any other tint on these renderers is overwritten.
    /// </summary>
    protected void ChangeSpriteColor(bool state)
    {
        for (int i = 0; i < SpriteRender.Count; i++)
        {
            if (state)
            {
                SpriteRender[i].color = Color.red;
            }
            else
            {
                SpriteRender[i].color = Color.white;
            }
        }
    }
    
    protected void OnDrawGizmosSelected()
    {
        DrawGizmos();
    }
    
    /// <summary>
    /// Draws the attack range in the editor: the box width is GetDistance / 640 and its center is
    /// offset by half that, so it starts at the unit and extends in its facing direction.
    /// </summary>
    protected void DrawGizmos()
    {
        float nowPosition = transform.position.x;
        Gizmos.color = Color.green;
        if (tag.Equals(gConstant.Tag.Enemy.ToString()))
        {
            Gizmos.DrawWireCube(new Vector3(nowPosition - GetDistance / 1280f, 0.57f), new Vector3(GetDistance / 640f, 0.57f, 0.1f));
        }
        else if (tag.Equals(gConstant.Tag.Ally.ToString()))
        {
            Gizmos.DrawWireCube(new Vector3(nowPosition + GetDistance / 1280f, 0.57f), new Vector3(GetDistance / 640f, 0.57f, 0.1f));
        }
    }

    /// <summary>
    /// Coroutines would not survive disabling anyway; stopping them here also ends timers for
    /// conditions and buffs.
    /// </summary>
    protected void OnDisable()
    {
        StopAllCoroutines();
    }

    //UnitCondition
    public static ConditionState CreateConditionState(gConstant.ConditionState State,
        float m_fDelayTime, string m_sCode, float m_fPercent, float m_fDwellTime = 0, float m_iDamage = 0, int m_iLevel = 1)
    {
        // m_fDelayTime is the total length for damage-over-time states and the duration for the
        // others, m_fDwellTime is the tick interval, and the start time is stamped now.
        return new ConditionState()
        {
            m_fDelayTime = m_fDelayTime,
            m_fDwellTime = m_fDwellTime,
            m_fDamage = m_iDamage,
            m_iLevel = m_iLevel,
            m_fPercent = m_fPercent,
            m_sCode = m_sCode,
            State = State,
            m_fStartTime = Time.time
        };
    }

    /// <summary>
    /// Immune units, bosses and inactive units ignore conditions; otherwise the state flag is
    /// raised, any entry with the same code is replaced, and the matching coroutine starts.
    /// </summary>
    public virtual void SetConditionState(ConditionState Condition)
    {
        if (!m_bConditionmmunity)
        {
            if (m_bBossState == false && CheckActionState() && GetAliveState)
            {
                m_bConditionStateList[Convert.ToInt32(Condition.State)] = true;
                var findCondition = ConditionStateList.Find(m => m.m_sCode == Condition.m_sCode);
                if (findCondition != null)
                {
                    ConditionStateList.Remove(findCondition);
                }
                ConditionStateList.Add(Condition);
                ConditionCorutin(Condition);
            }
        }
    }

    /// <summary>
    /// Bleeding, Flame and Poison tick damage; Sturn and Freezing switch to the MESS animation and
    /// cancel the pending reattack; Slow only needs its timer.
    /// </summary>
    protected void ConditionCorutin(ConditionState Condition)
    {
        switch (Condition.State)
        {
            case gConstant.ConditionState.Bleeding:
            case gConstant.ConditionState.Flame:
            case gConstant.ConditionState.Poison:
                StartCoroutine(DoteConditionStart(Condition));
                break;

            case gConstant.ConditionState.Sturn:
            case gConstant.ConditionState.Freezing:
                m_AnimatorScripts.MecanimOnTrigger(MecanimState.MESS);
                // Stopping by name only affects a coroutine that was started with the string
                // "AttackDelay".
                StopCoroutine("AttackDelay");
                StartCoroutine(ConditionStart(Condition));
                break;
            case gConstant.ConditionState.Slow:
                StartCoroutine(ConditionStart(Condition));
                break;
        }
    }

    /// <summary>
    /// After the duration the entry is removed; the flag clears only when no other entry has the
    /// same state, and ALIVE plays again only when neither Sturn nor Freezing remains.
    /// </summary>
    protected IEnumerator ConditionStart(ConditionState Condition)
    {
        yield return new WaitForSeconds(Condition.m_fDelayTime);
        // If the entry was replaced or cleared meanwhile, this timer does nothing.
        if (ConditionStateList.Exists(m => m == Condition))
        {
            ConditionStateList.Remove(Condition);
            if (!CheckSameCondition(Condition.State))
            {
                m_bConditionStateList[Convert.ToInt32(Condition.State)] = false;
                if (
                    !CheckSameCondition(gConstant.ConditionState.Sturn) &&
                    !CheckSameCondition(gConstant.ConditionState.Freezing))
                {
                    if (CheckActionState())
                    {
                        m_AnimatorScripts.MecanimOnTrigger(MecanimState.ALIVE);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ticks every m_fDwellTime seconds through SetHp without defence and stops after the tick that
    /// passes m_fDelayTime; with interval 1 and length 5, about six ticks land.
    /// </summary>
    protected IEnumerator DoteConditionStart(ConditionState Condition)
    {
        Condition.m_fStartTime = Time.time;
        while(true)
        {
            yield return new WaitForSeconds(Condition.m_fDwellTime);
            if (ConditionStateList.Exists(m => m == Condition))
            {
                Condition.m_fLastDamageTime = Time.time;
                SetHp(Condition.m_fDamage, null, false, false);
                if (Time.time - Condition.m_fStartTime > Condition.m_fDelayTime)
                {
                    ConditionStateList.Remove(Condition);
                    if (!CheckSameCondition(Condition.State))
                    {
                        m_bConditionStateList[Convert.ToInt32(Condition.State)] = false;
                    }
                    break;
                }
            }
            else
            {
                break;
            }
            
        }
    }

    /// <summary>
    /// Used before clearing a state flag, so another source's entry of the same state keeps the
    /// flag raised.
    /// </summary>
    protected bool CheckSameCondition(gConstant.ConditionState state)
    {
        return ConditionStateList.Exists(m => m.State == state);
    }

    /// <summary>
    /// Shows or hides each condition effect to match its flag; it has to be called repeatedly, as
    /// nothing else toggles these objects while a condition runs.
    /// </summary>
    protected void CheckConditonEffectState()
    {
        for(int i = 0; i < m_bConditionStateList.Length; i++)
        {
            if (m_bConditionStateList[i])
            {
                if(ConditionEffectList[i] != null)
                {
                    if(!ConditionEffectList[i].activeSelf)
                    {
                        ConditionEffectList[i].gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                if(ConditionEffectList[i] != null)
                {
                    if(ConditionEffectList[i].activeSelf)
                    {
                        ConditionEffectList[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dot states are divided by 10 and others pass through: Poison 50 gives 5, Sturn 50 stays 50.
    /// </summary>
    public static float GetConditionRealDamage(gConstant.ConditionState state, float m_iDamage)
    {
        float Ralresult = m_iDamage;
        switch (state)
        {
            case gConstant.ConditionState.Poison:
                Ralresult /= 10;
                break;
            case gConstant.ConditionState.Flame:
                Ralresult /= 10;
                break;
            case gConstant.ConditionState.Bleeding:
                Ralresult /= 10;
                break;
        }
        return Ralresult;
    }

    /// <summary>
    /// Each entry rolls its own chance, so one hit can apply several conditions.
    /// </summary>
    protected virtual void SetAttackConditionState(BaseUnit Target)
    {
        if (Target != null && AttackSetConditionList != null)
        {
            for (int i = 0; i < AttackSetConditionList.Count; i++)
            {
                if (gFunction.PercentCalc(AttackSetConditionList[i].m_fPercent))
                {
                    Target.SetConditionState(AttackSetConditionList[i]);
                }
            }
        }
    }

    /// <summary>
    /// m_fDelayTime is the lifetime that RemoveBuffState waits; BuffLevel is set to 1 and the start
    /// time stamped now.
    /// </summary>
    public static Unit_Buff_State CreateBuffState(Unit_Buff_Type m_BuffType, 
        float m_fBuffDelayTime, float m_iBuffValue, Unit_Buff_Code m_sBuffCode,
        int m_iBuffLevel, float Percent = 100, float Value2 = 0)
    {
        return new Unit_Buff_State()
        {
            m_BuffType = m_BuffType,
            m_fDelayTime = m_fBuffDelayTime,
            m_fBuffValue = m_iBuffValue,
            m_fStartTime = Time.time,
            BuffCode = m_sBuffCode,
            BuffLevel = 1,
            m_fPercent = Percent,
            m_fValue2 = Value2
        };
    }

    /// <summary>
    /// Rejected when an entry with the same code and type at an equal or higher level exists;
    /// otherwise added, lower-level entries removed, and its timed removal started.
    /// </summary>
    public bool SetBuffState(Unit_Buff_State state)
    {
        if (CheckBuffState(state))
        {
            UnitBuffStateList.Add(state);
            RemoveNowBuff(state);
            StartCoroutine(RemoveBuffState(state));
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs after the new entry is added; the new one is kept because its level is not below
    /// itself.
    /// </summary>
    public void RemoveNowBuff(Unit_Buff_State state)
    {
        var RemoveList 
            = UnitBuffStateList.FindAll(
            m => m.BuffCode == state.BuffCode && m.m_BuffType == state.m_BuffType
        && m.BuffLevel < state.BuffLevel);
        for(int i = 0; i < RemoveList.Count; i++)
        {
            if (UnitBuffStateList.Contains(RemoveList[i]))
            {
                UnitBuffStateList.Remove(RemoveList[i]);
            }
        }
    }

    /// <summary>
    /// True only when no entry with the same code and type has a level at or below the new one;
    /// with two level-1 buffs the second is refused rather than refreshing the first.
    /// </summary>
    public bool CheckBuffState(Unit_Buff_State state)
    {
        return !UnitBuffStateList.Exists(
            m => m.BuffCode == state.BuffCode && m.m_BuffType == state.m_BuffType
            && m.BuffLevel <= state.BuffLevel);
    }

    /// <summary>
    /// Returns true when the unit has no buff with this code.
    /// </summary>
    public bool CheckBuffCode(Unit_Buff_Code code)
    {
        return !UnitBuffStateList.Exists(
            m => m.BuffCode == code);
    }

    /// <summary>
    /// Removes this exact instance after its lifetime; SetAliveEvent clears the whole list on
    /// respawn, which covers timers stopped by StopAllCoroutines.
    /// </summary>
    private IEnumerator RemoveBuffState(Unit_Buff_State state)
    {
        yield return new WaitForSeconds(state.m_fDelayTime);
        if (UnitBuffStateList.Exists(m => m == state))
        {
            UnitBuffStateList.Remove(state);
        }
    }

    /// <summary>
    /// The buff effect is shown only when the target accepted the buff, lasting as long as the
    /// buff.
    /// </summary>
    protected virtual void SetAttackBuffState(BaseUnit Target)
    {
        if (Target != null && AttackSetBuffList != null)
        {
            for (int i = 0; i < AttackSetBuffList.Count; i++)
            {
                if (AttackSetBuffList[i] != null)
                {
                    if (gFunction.PercentCalc(AttackSetBuffList[i].m_fPercent))
                    {
                        if (Target.SetBuffState(AttackSetBuffList[i]))
                        {
                            GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(
                            gFunction.GetUnitBuffEffectEnum(GetUnitCode), AttackSetBuffList[i].m_fDelayTime,
                                Target);
                        }
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Order per hit: instant-death roll on non-bosses, otherwise damage, knockback, hook,
    /// conditions, buffs and heal; a successful death roll skips the rest.
    /// </summary>
    protected virtual void SingleTargetAttack(BaseUnit Target)
    {
        if (Target != null)
        {
            if (!Target.m_bBossState && AO_Death != null && gFunction.PercentCalc(AO_Death.m_fPercent))
            {
                Target.SetDeathEvent();
            }
            else
            {
                AttackDamage(Target);

                if (AO_KNOCKBACK != null)
                {
                   
                    if(gFunction.PercentCalc(AO_KNOCKBACK.m_fPercent))
                    {
                        // Subtracting GetNucBackDistance moves the target away from the attacker,
                        // and the target's own SetArcMove ignores this if it is a boss.
                        Target.SetArcMove(Target.transform.position - GetNucBackDistance());
                    } 
                }

                if (AO_AttackHook != null)
                {
                    if (gFunction.PercentCalc(AO_AttackHook.m_fPercent))
                    {
                        if (tag.Equals(gConstant.Tag.Ally.ToString()))
                        {
                            // Pulls the target to 0.05 just in front of the attacker.
                            Target.SetArcMove(transform.position + Vector3.right * 0.05f);
                        }
                        else
                        {
                            Target.SetArcMove(transform.position + Vector3.left * 0.05f);
                        }
                    }
                }
                
                SetAttackConditionState(Target);

                SetAttackBuffState(Target);

                UnitHeal(Target);
            }

        }
    }

    /// <summary>
    /// Restores the hit target by a fixed amount of GetDamage × m_fValue1 percent: 100 damage with
    /// 20 heals 20.
    /// </summary>
    protected virtual void UnitHeal(BaseUnit Target)
    {
        if (AO_Heal != null && gFunction.PercentCalc(AO_Heal.m_fPercent))
        {
            GameDataManager.Instance.m_cDefenceControl.Heal(Target,
                GetDamage * AO_Heal.m_fValue1 * 0.01f, DefenceGameControl.HealType.FIX);
            GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(
                gFunction.GetUnitBuffEffectEnum(GetUnitCode), 1,
                Target);
        }
    }

    /// <summary>
    /// Skipped entirely while m_bAttackDamageState is set; a successful piercing roll ignores the
    /// target's defence and shows DEFENCE_BREAK.
    /// </summary>
    protected virtual void AttackDamage(BaseUnit Target)
    {
        if (!m_bAttackDamageState)
        {
            if (AO_AttackPiecing != null)
            {
                if (gFunction.PercentCalc(AO_AttackPiecing.m_fPercent))
                {
                    Target.SetHp(GetDamage, this, false);
                    GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(
                        UnitEffectControl.BuffEffectType.DEFENCE_BREAK, 1f, Target);
                }
                else
                {
                    Target.SetHp(GetDamage, this, true);
                }
            }
            else
            {
                Target.SetHp(GetDamage, this, true);
            }
        }
    }

    /// <summary>
    /// On a successful roll, hits other enemies within 50 of the target with a full
    /// SingleTargetAttack each, in list order, including their own death and knockback rolls.
    /// </summary>
    protected virtual void MultiTarget(BaseUnit Target)
    {
        if (Target != null)
        {
            if (AO_MultiTarget != null)
            {
                if (gFunction.PercentCalc(AO_MultiTarget.m_fPercent))
                {
                    List<BaseUnit> m_DTList1 = GameDataManager.Instance.m_cDefenceControl.GetDistanceInUnit(
                    Target.transform.localPosition, GetEnemyTag(), 50).FindAll(m => m != Target);
                    // The extra target count is clamped to the number found: m_fValue1 of 3 with 2
                    // nearby hits both.
                    var result = System.Convert.ToInt32(AO_MultiTarget.m_fValue1);
                    if (m_DTList1.Count < result)
                    {
                        result = m_DTList1.Count;
                    }

                    for (int i = 0; i < result; i++)
                    {
                        SingleTargetAttack(m_DTList1[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// On a successful roll, hits every enemy that GetDistanceInUnit returns within m_fValue1 of
    /// the target; a failed roll hits nothing.
    /// </summary>
    protected virtual void ArearTarget(BaseUnit Target)
    {
        if (Target != null)
        {
            if (AO_AreaAttack != null)
            {
                if (gFunction.PercentCalc(AO_AreaAttack.m_fPercent))
                {
                    List<BaseUnit> m_DTList = GameDataManager.Instance.m_cDefenceControl.GetDistanceInUnit(
                    Target.transform.localPosition, GetEnemyTag(), AO_AreaAttack.m_fValue1);
                    for (int i = 0; i < m_DTList.Count; i++)
                    {
                        SingleTargetAttack(m_DTList[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// With an area option only ArearTarget runs; otherwise the main target is hit and MultiTarget
    /// may add extra targets.
    /// </summary>
    public virtual void TargetAttack(BaseUnit Target)
    {
        if(AO_AreaAttack != null)
        {
            ArearTarget(Target);
        }
        else
        {
            SingleTargetAttack(Target);
            MultiTarget(Target);
        }
    }

    /// <summary>
    /// Subclasses drive the per-frame behaviour here, using Move, the target searches and ArcMove.
    /// </summary>
    public abstract void UpdateCorutine();

    /// <summary>
    /// Subclasses resolve an attack here, usually through TargetAttack.
    /// </summary>
    public abstract void AttackActionEvent();
}

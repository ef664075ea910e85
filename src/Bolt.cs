/*
 * Animates one thrown weapon projectile in a puzzle-defence game. Init records the weapon kind,
 * chain count and source block, then ThrowBolt picks a target and starts that weapon's
 * TweenPosition; the tween's finish callback, registered once in Start, applies damage, plays hit
 * effects and resets the object. Sword throws hop between random enemies up to four times, fist
 * and spear throws poll for nearby enemies while flying, arrows hit their single target, and magic
 * lands at a random point and damages everything around it. Damage comes from slot level tables
 * read at Start, is varied randomly and is scaled by the chain count. Most paths end with a
 * 1.5-second hit effect, after which the object deactivates itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bolt : MonoBehaviour {

    /// <summary>
    /// After three follow-up hops the sword stops, so a full sword throw lands four hits: the first
    /// tween plus hops one to three.
    /// </summary>
    private const int m_iSwordMoveMaxCount = 3;

    private UISprite sp_Bolt;
    private GameObject m_gEffect;
    private GameObject m_gMagic;
    private GameObject m_gMagicEffect;

    private TrailRenderer m_BoltTrail;
    private ParticleSystem m_BoltParticle;

    private BaseUnit m_target;
    /// <summary>
    /// Random landing point for magic, chosen in StartMagic and reused by the finish callback to
    /// place the magic hit effect.
    /// </summary>
    private Vector3 m_tTarget;

    private GameManager.Elemental m_Elemental;
    private Block_Base m_ParentBlock;

    private PuzzleGameControl m_Control;
    private Spin m_ImageSpin;
    private TweenScale m_ImageTweenS;
    private TweenPosition m_ImageTweenP;


    /// <summary>
    /// One tween per weapon, indexed by (int)m_Elemental, so the list order must match the enum: 0
    /// sword, 1 fist, 2 spear, 3 arrow, 4 magic, as the callbacks in InitTweenFinished assume.
    /// </summary>
    public List<TweenPosition> m_TPList;
    private bool m_bInit;
    private float m_fDelay;
    private int m_iDefaultDamage = 1;
    /// <summary>
    /// Counts sword hops since the first throw and is reset to 0 whenever a sword throw ends.
    /// </summary>
    private int m_iSwordMoveCount = 0;
    /// <summary>
    /// Indexed by (int)m_Elemental in Init, so it needs one texture per weapon kind in enum order.
    /// </summary>
    public List<Texture> TrailTextureList;

    public ParticleSystem StartEffect;
    public ParticleSystem FireEffect;

    /// <summary>
    /// Chain count passed to Init; it drives the sprite grade, the scale and effect grade, and the
    /// damage amplification.
    /// </summary>
    private int m_iChainCount = 0;

    public GameObject MoveEffect;

    /// <summary>
    /// Per-weapon base damage, filled by InitDamage from the slot level tables and picked by
    /// GetDamage according to m_Elemental.
    /// </summary>
    private int m_iSwordDamage;
    private int m_iFistDamage;
    private int m_iSpearDamage;
    private int m_iArrowDamage;
    private int m_iMagicDamage;

    /// <summary>
    /// Init can call this before Unity does, so the m_bInit flag keeps the child lookups and the
    /// AddOnFinished registrations from running twice; a second registration would make every
    /// finish callback fire twice per throw.
    /// </summary>
    public void Start()
    {
        //중복안되게 처리.
        if (!m_bInit)
        {
            m_bInit = true;
            m_Control = GameDataManager.Instance.m_cPuzzleGameControl;

            // The child names must exist under this object or under sp_Bolt, otherwise FindChild
            // returns null and the following calls fail.
            sp_Bolt = transform.FindChild("sp_Bolt").GetComponent<UISprite>();

            m_gEffect = transform.FindChild("Effect_Hit_01").gameObject;
            m_gMagic = transform.FindChild("Effect_Magic_01").gameObject;
            m_gMagicEffect = transform.FindChild("Effect_Magic_Hit_01").gameObject;

            m_BoltTrail = sp_Bolt.transform.FindChild("BoltEffect_Trail").GetComponent<TrailRenderer>();
            m_BoltParticle = sp_Bolt.transform.FindChild("BoltEffect_Particle").GetComponent<ParticleSystem>();
            m_ImageTweenS = sp_Bolt.GetComponent<TweenScale>();
            m_ImageTweenP = sp_Bolt.GetComponent<TweenPosition>();
            m_ImageSpin = transform.GetComponent<Spin>();
            InitDamage();
            
            InitTweenFinished();
        }
    }

    /// <summary>
    /// For each weapon, finds the player's slot by its type string, then finds the row with the
    /// same enchant level in that weapon's table (indices 0 to 4 in the order SWORD, HAMMER, SPEAR,
    /// BOW, MAGIC) and keeps its power as base damage.
    /// </summary>
    void InitDamage() { 
        gStruct.SlotInfo Slot = default(gStruct.SlotInfo);

        Slot = GameDataManager.Instance.SlotInfoList.Find(ob => ob.sSlotType == "SWORD");
        gStruct.SlotLevelTable tempData = GameDataManager.Instance.SlotLevelTableList[0].Find(obj => obj.iSlotEnchantLevel == Slot.iSlotLevel);
        m_iSwordDamage = tempData.iSlotPower;


        Slot = GameDataManager.Instance.SlotInfoList.Find(ob => ob.sSlotType == "HAMMER");
        tempData = GameDataManager.Instance.SlotLevelTableList[1].Find(obj => obj.iSlotEnchantLevel == Slot.iSlotLevel);
        m_iFistDamage = tempData.iSlotPower;

        Slot = GameDataManager.Instance.SlotInfoList.Find(ob => ob.sSlotType == "SPEAR");
        tempData = GameDataManager.Instance.SlotLevelTableList[2].Find(obj => obj.iSlotEnchantLevel == Slot.iSlotLevel);
        m_iSpearDamage = tempData.iSlotPower;

        Slot = GameDataManager.Instance.SlotInfoList.Find(ob => ob.sSlotType == "BOW");
        tempData = GameDataManager.Instance.SlotLevelTableList[3].Find(obj => obj.iSlotEnchantLevel == Slot.iSlotLevel);
        m_iArrowDamage = tempData.iSlotPower;

        Slot = GameDataManager.Instance.SlotInfoList.Find(ob => ob.sSlotType == "MAGIC");
        tempData = GameDataManager.Instance.SlotLevelTableList[4].Find(obj => obj.iSlotEnchantLevel == Slot.iSlotLevel);
        m_iMagicDamage = tempData.iSlotPower;
    }

    /// <summary>
    /// Registers one finish handler per weapon tween; each handler decides whether the throw
    /// continues or ends, and resets the transforms so the pooled object can be thrown again from
    /// the origin.
    /// </summary>
    void InitTweenFinished()
    { 
        //칼.
        m_TPList[0].AddOnFinished(new EventDelegate(() =>
        {
            // The sword deals damage on every tween finish, including the first, before deciding
            // whether to hop again.
            PlayAttackEffect();
            if (m_target)
                m_target.SetHp(GetDamage());
            
            // Example: counts 0, 1 and 2 each hop to a new random target with the count raised,
            // and the fourth finish, at count 3, plays the final effect and resets.
            if (m_iSwordMoveCount >= m_iSwordMoveMaxCount)
            {
                StartCoroutine(StartEffectCoroutine(m_target ? m_target.transform : null));

                // Resetting position and rotation here lets the next Init start from the origin
                // with no leftover rotation from CalcAngle.
                transform.localPosition = Vector3.zero;
                sp_Bolt.gameObject.SetActive(false);
                transform.localRotation = Quaternion.Euler(Vector3.zero);
                sp_Bolt.transform.localRotation = Quaternion.Euler(Vector3.zero);
                m_iSwordMoveCount = 0;
                // String-based stop only works because ThrowBolt started CopyEffect by name.
                StopCoroutine("CopyEffect");
            }
            else {
                // Raising the count before StartSword makes it take the follow-up branch: 0.4 s,
                // no delay, starting from the current position.
                m_iSwordMoveCount++;
                if (m_target)
                    CreateEffect(m_target.transform);
                
                if (m_iSwordMoveCount == 1)
                {
                    StartSword(GetTarget(), 1f);
                }
                else
                {
                    StartSword(GetTarget(), 1f);
                }
            }
        }));

        //주먹.
        m_TPList[1].AddOnFinished(new EventDelegate(() =>
        {
            // Fist and spear already dealt their damage through the polling coroutine during
            // flight, so finishing only stops polling and plays the end effect.
            StopCoroutine("CheckAttackInAreaCoroutine");
            StartCoroutine(StartEffectCoroutine(m_target ? m_target.transform : null));
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            sp_Bolt.gameObject.SetActive(false);
            sp_Bolt.transform.localRotation = Quaternion.Euler(Vector3.zero);
            sp_Bolt.transform.localPosition = Vector3.zero;
            // Turns off the spin ThrowFist enabled; sp_Bolt is also moved back to zero because its
            // own TweenPosition shifted it during the throw.
            m_ImageSpin.enabled = false;
            StopCoroutine("CopyEffect");
        }));

        //창
        m_TPList[2].AddOnFinished(new EventDelegate(() =>
        {
            StopCoroutine("CheckAttackInAreaCoroutine");
            StartCoroutine(StartEffectCoroutine(m_target ? m_target.transform : null));
            transform.localPosition = Vector3.zero;
            sp_Bolt.gameObject.SetActive(false);
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            sp_Bolt.transform.localRotation = Quaternion.Euler(Vector3.zero);
            StopCoroutine("CopyEffect");
        }));
        
        //활.
        m_TPList[3].AddOnFinished(new EventDelegate(() =>
        {
            PlayAttackEffect();
            if (m_target)
                m_target.SetHp(GetDamage());
            StartCoroutine(StartEffectCoroutine(m_target ? m_target.transform : null));
            transform.localPosition = Vector3.zero;
            sp_Bolt.gameObject.SetActive(false);
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            sp_Bolt.transform.localRotation = Quaternion.Euler(Vector3.zero);
            // Hides the bow that ThrowArrow showed on the parent block and clears the rotation it
            // was given.
            m_ParentBlock.ActiveBow(false);
            m_ParentBlock.BowImage.transform.localRotation = Quaternion.Euler(Vector3.zero);
            StopCoroutine("CopyEffect");
        }));

        //마법.
        m_TPList[4].AddOnFinished(new EventDelegate(() =>
        {
            // Magic damages everything within range of the landing point once, instead of polling
            // during flight.
            CheckAttackInArea();
            StartCoroutine(StartMagicEffectCoroutine(m_tTarget));
            transform.localPosition = Vector3.zero;
            sp_Bolt.gameObject.SetActive(false);
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            sp_Bolt.transform.localRotation = Quaternion.Euler(Vector3.zero);
            // Moves the magic effect to (10000,10000) until StartMagicEffectCoroutine brings it
            // back to the origin and hides it.
            m_gMagic.transform.localPosition = new Vector3(10000,10000,0);
            m_ImageSpin.enabled = false;
            StopCoroutine("CopyEffect");
        }));
    }

    /// <summary>
    /// Entry point for each throw. delay is scaled by 0.1 into the tween's start delay, e.g. 3
    /// gives 0.3 s, and ChainCount picks the sprite grade, scale, effect colour and damage bonus.
    /// </summary>
    public void Init(GameManager.Elemental elemental, Block_Base parentBlock, float delay = 0, int ChainCount = 0)
    {
        //중복안되게 처리.
        if (!m_bInit)
        {
            Start();
        }

        gameObject.SetActive(true);
        sp_Bolt.gameObject.SetActive(true);

        m_ParentBlock = parentBlock;
        // Magic always keeps this base sprite name; other weapons replace it with the graded name
        // below.
        sp_Bolt.spriteName = "Bolt_" + elemental;
        if (elemental != GameManager.Elemental.MAGIC)
            sp_Bolt.spriteName = SetGradeImage(elemental, ChainCount);

        sp_Bolt.transform.localPosition = Vector3.zero;
        m_Elemental = elemental;

        m_BoltTrail.material.mainTexture = TrailTextureList[(int)m_Elemental];
        m_BoltParticle.renderer.material.mainTexture = TrailTextureList[(int)m_Elemental];

        m_fDelay = delay;
        m_iChainCount = ChainCount;
        ThrowBolt();
    }

    /// <summary>
    /// Picks the sprite variant by chain count. For example, a chain of 9 with SWORD gives
    /// "Bolt_SWORD_G1", 12 gives "Bolt_SWORD_G2", and anything below 7 gives the plain
    /// "Bolt_SWORD".
    /// </summary>
    string SetGradeImage(GameManager.Elemental elemental, int m_iChain)
    {
        string temp;
        if (m_iChain < 7)
        {
            temp = "Bolt_" + elemental;
            return temp;
        }
        else if (7 <= m_iChain && m_iChain < 11)
        {
            temp = "Bolt_" + elemental+ "_G1";
            return temp;
        }
        else if ( 11 <= m_iChain)
        {
            temp = "Bolt_" + elemental + "_G2";
            return temp;
        }
        temp = "Bolt_" + elemental;
        return temp;
    }
    
    /// <summary>
    /// Returns a uniformly random living enemy; if there is none, it returns the boss, and if there
    /// is no boss either, null. Throws and sword hops treat null as "no target".
    /// </summary>
    BaseUnit GetTarget()
    {
        List<BaseUnit> AliveUnitList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);

        if (AliveUnitList != null && AliveUnitList.Count != 0)
        {
            int index = Random.Range(0, AliveUnitList.Count);
           
            return AliveUnitList[index];
        }
        else if (GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss != null)
        {
            return GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss;
        }      
        return null;
    }

    /// <summary>
    /// Sprite side length grows by 6 per upgrade step from a base of 120, e.g. upgradeValue 3 gives
    /// 138 by 138.
    /// </summary>
    public void SetBoltUpgrade(int upgradeValue)
    {
        int Size = upgradeValue * 6 + 40 + 80;
        sp_Bolt.SetDimensions(Size, Size);
        m_iDefaultDamage = 5 + upgradeValue;
    }

    /// <summary>
    /// Starts a straight flight toward target. With n_bOverThrow, the end point lies beyond the
    /// target by n_distance times the start-to-target vector: from (0,0) to a target at (100,200)
    /// with distance 1, the tween ends at (200,400).
    /// </summary>
    private void StartMove(BaseUnit target, bool n_bOverThrow = false, float n_distance = 1f)
    {
        TweenPosition tp = m_TPList[(int)m_Elemental];

        tp.delay = m_fDelay * 0.1f;
        m_target = target;
        // The parent's world position is multiplied by 640; the area checks use the same factor,
        // so their 100 and 160 radii are in these scaled units.
        tp.from = m_ParentBlock.transform.position * 640;
        if (n_bOverThrow)
        {
            tp.to = m_target.transform.localPosition + (m_target.transform.localPosition - tp.from) * n_distance;
        }
        else
        {
            // Without overthrow, the tween stops 10 units above the target's local position.
            tp.to = m_target.transform.localPosition + new Vector3(0, 10, 0);
        }
        tp.enabled = true;
        tp.ResetToBeginning();
        SetEffectColor(GetThrowGrade());

        // The sprite scales up to the throw grade, so a chain of 21 or more ends at twice its
        // size.
        m_ImageTweenS.to = Vector3.one * GetThrowGrade();
        m_ImageTweenS.enabled = true;
        m_ImageTweenS.ResetToBeginning();

        CalcAngle(tp);
    }

    /// <summary>
    /// Magic ignores the chosen target and flies to a random point with x in [-250,250] and y in
    /// [400,500], stored in m_tTarget for the landing effect.
    /// </summary>
    private void StartMagic()
    {
        TweenPosition tp = m_TPList[(int)m_Elemental];

        tp.delay = m_fDelay * 0.1f;

        float tempx = Random.Range(-250f, 250f);
        float tempy = Random.Range(400f, 500f);
        m_tTarget = new Vector3(tempx, tempy, 0);

        tp.from = m_ParentBlock.transform.position * 640;
        tp.to = m_tTarget;
        tp.enabled = true;
        tp.ResetToBeginning();
        SetEffectColor(GetThrowGrade());

        m_ImageTweenS.to = Vector3.one * GetThrowGrade();
        m_ImageTweenS.enabled = true;
        m_ImageTweenS.ResetToBeginning();

        CalcAngle(tp);
    }

    /// <summary>
    /// Handles both the first sword throw (count 0: block start, 1 s duration, scale and effect
    /// setup) and each follow-up hop (current position, 0.4 s, no delay). If there is no target,
    /// the sword resets in place.
    /// </summary>
    private void StartSword(BaseUnit target, float n_distance = 1f)
    {
        m_target = target;

        TweenPosition tp = m_TPList[(int)m_Elemental];

        if (m_iSwordMoveCount == 0)
        {
            tp.delay = m_fDelay * 0.1f;
            tp.duration = 1;

            tp.from = m_ParentBlock.transform.position * 640;

            m_ImageTweenS.to = Vector3.one * GetThrowGrade();
            m_ImageTweenS.enabled = true;
            m_ImageTweenS.ResetToBeginning();
            SetEffectColor(GetThrowGrade());
        }
        else
        {
            tp.delay = 0;
            tp.duration = 0.4f;
            tp.from = transform.localPosition;
        }

        if (m_target)
        {
            // The end point overshoots the target by n_distance of the travel vector: 0.5 on the
            // first throw, 1 on later hops.
            tp.to = m_target.transform.localPosition + (m_target.transform.localPosition - tp.from) * n_distance;
            tp.enabled = true;
            tp.ResetToBeginning();
            CalcAngle(tp);
        }
        else
        {
            // With no target left, the sword resets its transforms and hop count and stops the
            // trail copies, but no hit effect is started.
            transform.localPosition = Vector3.zero;
            sp_Bolt.gameObject.SetActive(false);
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            sp_Bolt.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_iSwordMoveCount = 0;
            StopCoroutine("CopyEffect");

        }
    }

    /// <summary>
    /// Points the object's up axis along the 2D flight direction, dropping z so the rotation stays
    /// in the screen plane.
    /// </summary>
    private void CalcAngle(TweenPosition tp)
    {
        Vector3 vStart = new Vector3(tp.from.x, tp.from.y, 0);
        Vector3 vEnd = new Vector3(tp.to.x, tp.to.y, 0);
        Vector3 vDiff = vEnd - vStart;
        transform.up = vDiff.normalized;
    }

    private void CreateEffect(Transform parent)
    {
        StartCoroutine(CreateEffectCoroutine(parent));
    }

    /// <summary>
    /// Borrows a pooled crush effect, attaches it 5 units above the target, then after 1.5 s hides
    /// it and returns it under ThrowArea. The check on ts covers the case where the effect was
    /// destroyed along with its parent meanwhile.
    /// </summary>
    IEnumerator CreateEffectCoroutine(Transform parent)
    {
        GameObject obj = m_Control.ObjectContainer.FindUnusedCurshEffect();
        if (obj != null)
        {
            Transform ts = obj.transform;
            ts.gameObject.SetActive(true);
            ts.parent = parent;
            ts.localScale = Vector3.one;
            ts.localPosition = new Vector3(0, 5, 0);
            ts.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.5f);

            if (ts)
            {
                ts.gameObject.SetActive(false);
                ts.parent = m_Control.ThrowArea;
            }
        }
        else
        {
            //사용하는 이펙트 꽉참.
            yield return null;
        }
    }

    /// <summary>
    /// Started by name so the fist and spear finish callbacks can stop it by name.
    /// </summary>
    void CheckAttackInAreaMove()
    { 
        StartCoroutine("CheckAttackInAreaCoroutine");

    }

    /// <summary>
    /// Every 0.05 s, checks all living enemies and the boss against the projectile's position;
    /// usedlist makes sure each unit is hit at most once per throw. It runs until a finish callback
    /// stops it or the object is deactivated.
    /// </summary>
    IEnumerator CheckAttackInAreaCoroutine()
    {
        List<BaseUnit> usedlist = new List<BaseUnit>();
        while (true)
        {
            yield return new WaitForSeconds(0.05f);
            List<BaseUnit> list = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] && !usedlist.Contains(list[i]))
                {
                    CheckAreaTraget(list[i],ref usedlist);
                }
            }
            BaseUnit boss = GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss;
            if (boss && !usedlist.Contains(boss))
            {
                CheckAreaTraget(boss, ref usedlist);
            }
        }
    }

    /// <summary>
    /// Hits the unit if it is within 100 scaled units of the sprite, marks it as used, and adds a
    /// crush effect. Any exception is logged so that one failing unit does not end the polling
    /// coroutine.
    /// </summary>
    void CheckAreaTraget(BaseUnit unit, ref List<BaseUnit> usedlist)
    {
        try {
            Vector2 a = unit.transform.position * 640;
            Vector2 b = sp_Bolt.transform.position * 640;
            if (Vector2.Distance(a, b) <= 100f)
            {
                usedlist.Add(unit);
                PlayAttackEffect();
                unit.SetHp(GetDamage());
                if (unit != null)
                {
                    CreateEffect(unit.transform);
                }
            }
        }catch(System.Exception ex){
            Debug.LogError(ex.ToString());
        }

    }

    /// <summary>
    /// Single magic impact: gathers living enemies plus the boss, skipping null entries, and
    /// damages each within 160 scaled units. The attack sound and the combo increment happen once,
    /// whether or not anything is hit.
    /// </summary>
    void CheckAttackInArea()
    {
        List<BaseUnit> list = new List<BaseUnit>();
        list.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy));
        list.Add(GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss);

        PlayAttackEffect();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i])
            {
                Vector2 a = list[i].transform.position * 640;
                Vector2 b = sp_Bolt.transform.position * 640;
                if (Vector2.Distance(a, b) <= 160f)
                {
                    list[i].SetHp(GetDamage());
                }
            }
        }
    }

    /// <summary>
    /// Plays the throw sound, dispatches to the weapon-specific launch, then starts the trail
    /// copier; the copier keeps running until a finish path stops it by name or the object
    /// deactivates.
    /// </summary>
    public void ThrowBolt()
    {
        StartCoroutine(StartDelayEffectSound(m_fDelay, m_Elemental));
        switch (m_Elemental)
        {
            case GameManager.Elemental.SWORD:   //칼.
                ThrowSword();
                break;
            case GameManager.Elemental.FIST:    //주먹.
                ThrowFist();
                break;
            case GameManager.Elemental.SPEAR:   //창.
                ThrowSpear();
                break;
            case GameManager.Elemental.ARROW:   //활.
                ThrowArrow();
                break;
            case GameManager.Elemental.MAGIC:   //마법.
                ThrowMagic();
                break;
        }
        if (MoveEffect != null)
            StartCoroutine("CopyEffect");
    }

    /// <summary>
    /// Non-fist weapons attach the hit effect to the target (5 units up and forward) for 1.5 s.
    /// Fist only waits. Either way the projectile then deactivates itself, which also ends any of
    /// its coroutines still running.
    /// </summary>
    IEnumerator StartEffectCoroutine(Transform parent)
    {
        if (m_Elemental != GameManager.Elemental.FIST)
        {
            if (m_gEffect != null)
            {
                m_gEffect.SetActive(true);
                Transform ts = m_gEffect.transform;
                ts.parent = parent;
                ts.localScale = Vector3.one;
                ts.localPosition = new Vector3(0, 5, 5);
                ts.localEulerAngles = Vector3.zero;
                yield return new WaitForSeconds(1.5f);
                if (m_gEffect != null)
                    m_gEffect.SetActive(false);
                gameObject.SetActive(false);
            }
            else
            {
                yield return new WaitForSeconds(1.5f);
                gameObject.SetActive(false);
            }
        }
        else
        {
            yield return new WaitForSeconds(1.5f);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the magic hit effect 100 units below the landing point and 1 unit toward the camera,
    /// then after 1.5 s hides both magic effects and the projectile.
    /// </summary>
    IEnumerator StartMagicEffectCoroutine(Vector3 target)
    {
        m_gMagicEffect.SetActive(true);
        Transform ts = m_gMagicEffect.transform;
        ts.localScale = Vector3.one;
        ts.localPosition = target + new Vector3(0, -100, -1);
        ts.localEulerAngles = Vector3.zero;
        yield return new WaitForSeconds(1.5f);
        m_gMagicEffect.SetActive(false);
        m_gMagic.transform.localPosition = new Vector3(0,0,0);
        m_gMagic.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each call also adds one combo. A full sword throw therefore adds four combos, fist and spear
    /// add one per unit hit, and magic adds one per impact.
    /// </summary>
    void PlayAttackEffect()
    { 
        switch(m_Elemental)
        {
            case GameManager.Elemental.SWORD:   //칼.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_41, false);
                break;
            case GameManager.Elemental.FIST:    //주먹.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_42, false);
                break;
            case GameManager.Elemental.ARROW:   //활.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_43, false);
                break;
            case GameManager.Elemental.SPEAR:   //창.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_44, false);
                break;
            case GameManager.Elemental.MAGIC:   //마법.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_45, false);
                break;
        }
        GameDataManager.Instance.m_cPuzzleGameControl.AddComboCount();
    }
    /// <summary>
    /// Maps chain count to a grade: below 7 gives 1, 7 to 10 gives 1.2, 11 to 14 gives 1.5, 15 to
    /// 20 gives 1.7, and 21 or more gives 2. The grade is used for sprite scale and effect
    /// selection.
    /// </summary>
    float GetThrowGrade()
    {
        if (m_iChainCount < 7)
            return 1f;
        else if (7 <= m_iChainCount && m_iChainCount < 11)
            return 1.2f;
        else if (11 <= m_iChainCount && m_iChainCount < 15)
            return 1.5f;
        else if (15 <= m_iChainCount && m_iChainCount < 21)
            return 1.7f;
        else if (21 <= m_iChainCount)
            return 2f;
        return 1f;
    }
    /// <summary>
    /// Exact float comparison works here because GetThrowGrade returns these same literals. Grade
    /// 1.5 shows the start effect tinted by weapon (magic keeps its previous tint), grade 2 shows
    /// the fire effect, and 1, 1.2 and 1.7 show neither.
    /// </summary>
    void SetEffectColor(float Grade)
    {
        StartEffect.gameObject.SetActive(false);
        FireEffect.gameObject.SetActive(false);
        if (Grade == 1.5f)
        {
            if (m_Elemental == GameManager.Elemental.SWORD)
            {
                StartEffect.startColor = Color.yellow;
            }
            if (m_Elemental == GameManager.Elemental.ARROW)
            {
                StartEffect.startColor = Color.blue;
            }
            if (m_Elemental == GameManager.Elemental.FIST)
            {
                StartEffect.startColor = Color.red;
            }
            if (m_Elemental == GameManager.Elemental.SPEAR)
            {
                StartEffect.startColor = Color.green;
            }
            StartEffect.gameObject.SetActive(true);
        }
        else if (Grade == 2f)
        {
            FireEffect.gameObject.SetActive(true); ;
        }
    }
    /// <summary>
    /// The sword's first flight overshoots its target by half the travel vector; if there is no
    /// target, the projectile deactivates without effects.
    /// </summary>
    private void ThrowSword()
    {
        BaseUnit tartgetcheck = GetTarget();
        if (tartgetcheck != null)
        {
            StartSword(tartgetcheck, 0.5f);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Besides the overthrow flight, the fist spins clockwise at 1.5 turns per second, runs the
    /// sprite's own position tween, and starts area polling.
    /// </summary>
    private void ThrowFist()
    {      
        BaseUnit tartgetcheck = GetTarget();
        if (tartgetcheck != null)
        {
            StartMove(tartgetcheck, true);
            m_ImageSpin.enabled = true;
            m_ImageSpin.rotationsPerSecond = new Vector3(0, 0, -1.5f);
            m_ImageTweenP.enabled = true;
            m_ImageTweenP.ResetToBeginning();
            CheckAttackInAreaMove();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void ThrowSpear()
    {       
        BaseUnit tartgetcheck = GetTarget();
        if (tartgetcheck != null)
        {
            StartMove(tartgetcheck, true);
            CheckAttackInAreaMove();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The arrow stops just above its target and turns the parent block's bow image along the same
    /// direction that CalcAngle gives the arrow.
    /// </summary>
    private void ThrowArrow()
    {
        BaseUnit tartgetcheck = GetTarget();
        if (tartgetcheck != null)
        {
            StartMove(tartgetcheck);
            m_ParentBlock.ActiveBow(true);
            Vector3 vStart = new Vector3(m_TPList[(int)m_Elemental].from.x, m_TPList[(int)m_Elemental].from.y, 0);
            Vector3 vEnd = new Vector3(m_TPList[(int)m_Elemental].to.x, m_TPList[(int)m_Elemental].to.y, 0);
            Vector3 vDiff = vEnd - vStart;
            m_ParentBlock.BowImage.transform.up = vDiff.normalized;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A target must exist for magic to launch, even though StartMagic flies to a random point. The
    /// sprite spins at 3.5 turns per second.
    /// </summary>
    private void ThrowMagic()
    {
        BaseUnit tartgetcheck = GetTarget();
        if (tartgetcheck != null)
        {
            StartMagic();
            m_gMagic.SetActive(true);
            m_ImageSpin.enabled = true;
            m_ImageSpin.rotationsPerSecond = new Vector3(0, 0, 3.5f);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the weapon's throw sound after the yield; these sound names differ from the hit sounds
    /// in PlayAttackEffect.
    /// </summary>
    IEnumerator StartDelayEffectSound(float m_fDelayTime, GameManager.Elemental elemental)
    {
        yield return m_fDelayTime;
        switch (elemental)
        {
            case GameManager.Elemental.SWORD:   //칼.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_9, false);
                break;
            case GameManager.Elemental.FIST:    //주먹.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_10, false);
                break;
            case GameManager.Elemental.ARROW:   //활.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_11, false);
                break;
            case GameManager.Elemental.SPEAR:   //창.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_12, false);
                break;
            case GameManager.Elemental.MAGIC:   //마법.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_13, false);
                break;
        }
    }
    /// <summary>
    /// Every 0.1 s, drops a copy of MoveEffect at the sprite's current position and destroys it
    /// after 1 s, leaving a trail of about ten live copies.
    /// </summary>
    IEnumerator CopyEffect()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            GameObject t = (GameObject)Instantiate(MoveEffect);
            t.transform.position = sp_Bolt.transform.position;
            Destroy(t,1f);
        }
    }

    /// <summary>
    /// Example: a sword base of 20 and a random factor of 1.05 give 21 after truncation; a chain
    /// count of 5 then adds 60%, for 33.
    /// </summary>
    int GetDamage()
    {

    int Damage = 1;

        switch (m_Elemental)
        {
            case GameManager.Elemental.SWORD:   //칼.
                Damage = m_iSwordDamage;
                break;
            case GameManager.Elemental.FIST:    //주먹.
                Damage = m_iFistDamage;
                break;
            case GameManager.Elemental.SPEAR:   //창.
                Damage = m_iSpearDamage;
                break;
            case GameManager.Elemental.ARROW:   //활.
                Damage = m_iArrowDamage;
                break;
            case GameManager.Elemental.MAGIC:   //마법.
                Damage = m_iMagicDamage;
                break;
        }

        Damage = (int)(Damage * Random.Range(0.9f,1.1f));

        Damage = AmplificationDamage(Damage);


        return Damage;
    }
    /// <summary>
    /// The bonus percent is (chain - 2) * 20. A chain of 2 gives 0, 5 gives 60, and 0 gives -40,
    /// which lowers damage.
    /// </summary>
    int GetAmplificationValue()
    {
        int iValue = m_iChainCount;

        int amplifi = 0;
        amplifi += (m_iChainCount - 2) * 20;

        return amplifi;
    }
    int AmplificationDamage(int Damage)
    {
        int value = GetAmplificationValue();
        // Applies the percent and truncates toward zero, e.g. 21 with 60 gives 33.6, returned as
        // 33.
        return (int)((float)Damage + (float)Damage * (float)value * 0.01f);
    }
}

/*
 * Runs the match-puzzle half of a battle screen: a 7-column board of blocks that the player chains
 * by dragging, which feeds bolts, score, fever and cost effects into the rest of the game through
 * GameDataManager. Init must run before any other call: it finds the child panels, has
 * PuzzleObjectContainer pool the blocks, fills the board and starts the random freezing loop. A
 * touch session is StartCheckTouchBlock, which polls the raycast until TouchFlag drops, then
 * CheckResult decides whether the chain crushes. Every crush path (touch chain, fever, crush-all
 * skill, mine) ends in CheckFinishCrushEffect, which waits for the last block's effect and then
 * calls RebuildBlockLine to refill columns, restore saved special blocks and pick a new hint. Auto
 * mode drives the same CheckResult path from a timed coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleGameControl : MonoBehaviour
{
    /// <summary>
    /// Window and block-size constants; the board itself uses only the two counts and the fixed
    /// sizes set in CalcBlockSize.
    /// </summary>
    private const float WindowWidth = 660;
    private const float WindowHeight = 780;
    private const int WidthBlockCount = 7;
    private const int HeightBlockCount = 7;
    /// <summary>
    /// Used both as the per-tower-level multiplier for fever damage and as the capped special-block
    /// chance in CreateSpecialBlock.
    /// </summary>
    private const int MINE_BLOCK_ADD_COUNT = 20;

    public GameObject m_pBlock;
    public GameObject m_pBolt;
    public GameObject m_pCrushEffect;
    public GameObject m_pfFeverEffect;

    private Transform m_tGamePanel;
    private Transform m_tEffectPanel;
    private Transform m_tUnUsedBlocks;
    private Transform m_tThrowArea;
    private Transform m_tMultyEffectZone;

    private int m_iBlockWidth;
    private int m_iBlockHeight;

    /// <summary>
    /// One list per column, index 0 being the top block; even columns hold 7 blocks and odd columns
    /// 6, set up in FirstBlockSetting.
    /// </summary>
    private List<Block_Base>[] m_BlockList;
    /// <summary>
    /// Flat copy of every block on the board, kept in step with m_BlockList by SetLineBlockSetting
    /// and RepositionBlock; used for random freezing, fever and crush-all passes.
    /// </summary>
    private List<Block_Base> m_TotalBlockList;
    private int[] m_iUseBlockCountList;

    private bool m_bTouchFlag;
    /// <summary>
    /// Block most recently touched; CheckTouchBlock skips re-checking the same block and stops
    /// extending once the last block is special.
    /// </summary>
    private Block_Base m_LastTouchBlock;
    /// <summary>
    /// Blocks in the current chain; also reused as the holding list for fever and crush-all kills
    /// before CheckFinishCrushEffect clears it.
    /// </summary>
    private List<Block_Base> m_TouchChainList;
    /// <summary>
    /// Candidate starting blocks returned by CheckMyFamily, rebuilt on every CheckAllBlockFamily
    /// call; auto mode picks from it.
    /// </summary>
    private List<Block_Base> m_PosibleList = new List<Block_Base>();
    private List<Block_Base> m_ChoiceHintBlockList = new List<Block_Base>();

    private List<Block_Base> m_MineBlockList;
    /// <summary>
    /// Backing field of MineEffectFlag, separate from m_bMineEffecFlag, which marks that a
    /// CheckFinishCrushEffect pass is running.
    /// </summary>
    private bool m_bEffectFlag;
    public bool m_bMineEffecFlag;

    private PuzzleObjectContainer m_ObjectContainer;

    private Transform m_tFeverTarget;
    private bool m_bFeverMode;
    private int m_iFeverDamage;

    private int m_iComboCount;
    private int m_iComboDelay = 2;
    /// <summary>
    /// Max combo is held only as a string produced by gFunction.EnscriptionMD5 and is converted
    /// back with DescriptionMD5 on each read or update.
    /// </summary>
    private string m_sMaxCombo = gFunction.EnscriptionMD5("0");

    /// <summary>
    /// Special blocks saved before fever or crush-all repaints the board, restored by column and
    /// row in RebuildBlockLine.
    /// </summary>
    private List<SpecialBlockList> m_SpecialList;

    private UITexture PuzzleBackGround;

    private int m_iCurrentComboCount;
    private int m_iActiveComboCount;

    /// <summary>
    /// True from the start of fever until the next crush-finish pass; auto mode waits while it is
    /// set.
    /// </summary>
    private bool m_bEditorFeverFlag;

    /// <summary>
    /// While true, CheckFinishCrushEffect does nothing, so crushes started during the fever repaint
    /// are deferred.
    /// </summary>
    private bool m_bFeverBlockChange;

    public bool m_bAutoMode = false;
    bool m_bSkillStart = false;

    public int n_count;

    public struct TouchInfomation
    {
        public Vector3 Position;
        public Block_Base Block;
        public string Name;
    }

    /// <summary>
    /// Position (column, row) and type of a special block, so the same cell can be made special
    /// again after a refill.
    /// </summary>
    struct SpecialBlockList
    {
        public int m_iLine;
        public int m_iHeight;
        public Block_Base.Special m_SpecialBlock;
    }

    public void Awake()
    {
        // Registers this instance globally; OnDestroy clears it again.
        GameDataManager.Instance.m_cPuzzleGameControl = this;

        // Fever damage is the parsed tower level times 20 plus 200, e.g. level 3 gives 3 * 20 +
        // 200 = 260; SetFeverDamage deals a quarter of it four times.
        m_iFeverDamage = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel)) * MINE_BLOCK_ADD_COUNT + 200;
    }

    public void Init()
    {
        m_pfFeverEffect.SetActive(false);

        // Only the five-slot count list is sized here; the columns are filled by FirstBlockSetting
        // through ClearBlockField.
        m_BlockList = new List<Block_Base>[WidthBlockCount];
        m_iUseBlockCountList = new int[5];

        m_TouchChainList = new List<Block_Base>();
        m_TotalBlockList = new List<Block_Base>();
        m_MineBlockList = new List<Block_Base>();

        m_tGamePanel = transform.FindChild("GamePanel");
        m_tUnUsedBlocks = m_tGamePanel.FindChild("UnUsedBlocks");
        m_tEffectPanel = transform.FindChild("EffectPanel");
        m_tThrowArea = transform.FindChild("ThrowArea");
        m_tFeverTarget = transform.FindChild("FeverTarget");
        m_tMultyEffectZone = transform.FindChild("MultyEffectZone");
        PuzzleBackGround = transform.FindChild("Background").FindChild("tx_Bg").GetComponent<UITexture>();
        m_SpecialList = new List<SpecialBlockList>();

        m_ObjectContainer = transform.FindChild("PuzzleObjectContainer").GetComponent<PuzzleObjectContainer>();

        // Block size must be set before CreateBlock, which receives it for pooling.
        CalcBlockSize();
        m_ObjectContainer.CreateBlock(this, m_tUnUsedBlocks, m_tThrowArea, m_tMultyEffectZone, WidthBlockCount, HeightBlockCount, m_iBlockWidth, m_iBlockHeight);

        // NotCreateBlockList is handed to Block_Base before the first blocks are placed so the
        // initial board uses it.
        Block_Base.SetCreateBlock(GameDataManager.Instance.m_cGameManager.NotCreateBlockList);
        FirstBlockSetting();

        // Started by string name so StopCoroutine("Frozen") in fever and StopAllEvent can halt it.
        StartCoroutine("Frozen");

        InitBackGround(GameDataManager.Instance.m_cGameManager.StagConsectNumber);
    }
    public void InitBackGround(int Type)
    {
        Texture tex = null;

        // Event stages take precedence over the RadiFlag background, which takes precedence over
        // the stage-numbered one.
        if (GameDataManager.Instance.m_bEventStageState)
        {
            tex = Resources.Load("DefenceBG/DefenceBGPEvent") as Texture;
        }
        else if (GameDataManager.Instance.RadiFlag)
        {
            tex = Resources.Load("DefenceBG/DefenceBGP2") as Texture;
        }
        else
        {
            tex = Resources.Load("DefenceBG/DefenceBGP" + Type.ToString()) as Texture;
        }
        PuzzleBackGround.mainTexture = tex;
    }
    private void CalcBlockSize()
    {
        // Fixed pixel sizes; integer halving gives 111 / 2 = 55 in the column layouts.
        m_iBlockWidth = 94;
        m_iBlockHeight = 111;
    }

    private void ClearBlockField()
    {
        for (int i = 0; i < m_BlockList.Length; i++)
        {
            // Replaces each column with a new empty list, dropping any previous block references.
            m_BlockList[i] = new List<Block_Base>();
        }
    }

    private void SetBlockBackground()
    {
        Transform tBlockBg = transform.FindChild("Background/BlockBg");
        UISprite spSetBlock = tBlockBg.FindChild("sp_BlockBg").GetComponent<UISprite>();

        for (int i = 0; i < m_BlockList.Length; i++)
        {
            Transform tempPanel = new GameObject().transform;
            tempPanel.parent = tBlockBg;
            tempPanel.name = i.ToString();
            tempPanel.localScale = Vector3.one;
            // Column x is half a block plus the column index times the width, e.g. column 2 sits
            // at 47 + 2 * 94 = 235.
            tempPanel.localPosition = new Vector3(m_iBlockWidth / 2 + i % 7 * m_iBlockWidth, 0, 0);

            int heightBlockCount = 7;
            bool widthFlag = true;
            // Odd columns are one cell shorter and shifted down half a cell, giving the staggered
            // honeycomb layout.
            if (i % 2 != 0)
            {
                heightBlockCount -= 1;
                widthFlag = false;
            }

            for (int j = 0; j < heightBlockCount; j++)
            {
                Transform tBlockObj = (Instantiate(spSetBlock.gameObject) as GameObject).transform;
                tBlockObj.parent = tempPanel;
                tBlockObj.localScale = Vector3.one;
                tBlockObj.name = j.ToString();

                if (widthFlag)
                {
                    // Even-column cell j is centred at -55 - j * 111, odd columns at -111 - j *
                    // 111, so odd cells fall between even ones.
                    tBlockObj.localPosition = new Vector3(0, -m_iBlockHeight / 2 - j % 7 * m_iBlockHeight, 0);
                }
                else
                {
                    tBlockObj.localPosition = new Vector3(0, -m_iBlockHeight - j % 7 * m_iBlockHeight, 0);
                }
            }
        }
        // The template sprite is hidden after it has been cloned for every cell.
        spSetBlock.gameObject.SetActive(false);
    }

    private void FirstBlockSetting()
    {
        ClearBlockField();
        for (int i = 0; i < m_BlockList.Length; i++)
        {
            // Each column gets its own parent transform named by its index; RepositionBlock later
            // finds it by that name.
            Transform tempPanel = new GameObject().transform;
            tempPanel.parent = m_tGamePanel;
            tempPanel.name = i.ToString();
            tempPanel.localScale = Vector3.one;
            tempPanel.localPosition = new Vector3(m_iBlockWidth / 2 + i % 7 * m_iBlockWidth, 0, 0);

            int heightBlockCount = 7;
            bool widthFlag = true;
            if (i % 2 != 0)
            {
                heightBlockCount -= 1;
                widthFlag = false;
            }

            SetLineBlockSetting(i, heightBlockCount, widthFlag, tempPanel, ref m_BlockList[i]);
        }

        // The tutorial forces a fixed set of cells to SWORD so its scripted chain is available;
        // the indices assume the 7/6 column heights.
        if (GameDataManager.Instance.m_bTutorialState)
        {
            m_BlockList[2][2].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[3][1].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[3][2].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[2][3].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[2][4].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[2][5].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[3][4].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[4][5].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[5][4].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[5][3].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[4][3].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[2][6].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[3][5].ChangeElemental(GameManager.Elemental.SWORD);
            m_BlockList[4][4].ChangeElemental(GameManager.Elemental.SWORD);
        }
        // Finds the first hint, or places a mine if the new board has no chain.
        CheckAllBlockFamily();
    }

    private void SetLineBlockSetting(int parentNum, int heightcount, bool flag, Transform parent, ref List<Block_Base> list)
    {
        for (int i = 0; i < heightcount; i++)
        {
            // Blocks come from the pooled set in PuzzleObjectContainer rather than being
            // instantiated here.
            Block_Base temp = ObjectContainer.FindUnusedBlock();
            Transform tTemp = temp.transform;

            tTemp.parent = parent;
            tTemp.name = i.ToString();

            if (flag)
            {
                tTemp.localPosition = new Vector3(0, -m_iBlockHeight / 2 - i % 7 * m_iBlockHeight, 0);
            }
            else
            {
                tTemp.localPosition = new Vector3(0, -m_iBlockHeight - i % 7 * m_iBlockHeight, 0);
            }

            // The column index is stored on the block as its parent number and its row in
            // MyNumber, which ChangeFeverBlock and CrushAllBlockCoroutine read back.
            temp.SetInfo(parent, parentNum, true);
            temp.MyNumber = i;

            list.Add(temp);
            m_TotalBlockList.Add(temp);
        }
    }

    private IEnumerator Frozen()
    {
        while (true)
        {
            // Every 10 seconds one random board block may be frozen, until stopped by fever or
            // StopAllEvent.
            yield return new WaitForSeconds(10.0f);

            DefenceGameControl dc = GameDataManager.Instance.m_cDefenceControl;
            GameManager gm = GameDataManager.Instance.m_cGameManager;

            // The enemy tower ratio falls back to the raw hp when max hp is zero, avoiding a
            // division by zero.
            float hpRate = dc.GetEnemyTowerMaxHp != 0 ? dc.GetEnemyTowerHp / dc.GetEnemyTowerMaxHp : dc.GetEnemyTowerHp;

            // Chance rises as the enemy tower loses hp, with play time and with ally lead; e.g.
            // ratio 0.5, time 100, 3 allies vs 5 enemies gives 25 + 10 - 2 = 33, which passes for
            // rolls 0 to 33 of 0 to 99.
            if (50.0f - (50.0f * hpRate) + (gm.GetGamePlayTime * 0.1) + (dc.GetAllyUnitCount - dc.GetEnemyUnitCount) >= Random.Range(0, 100))
            {
                int selectblockindex = Random.Range(0, m_TotalBlockList.Count);
                m_TotalBlockList[selectblockindex].SetFrozenBlock(true);
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_33, false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the candidate list and either schedules a hint or, when nothing can be chained,
    /// guarantees a move by placing a mine.
    /// </summary>
    public void CheckAllBlockFamily()
    {
        m_PosibleList.Clear();

        m_ChoiceHintBlockList.Clear();

        for (int i = 0; i < m_BlockList.Length; i++)
        {
            for (int j = 0; j < m_BlockList[i].Count; j++)
            {
                Block_Base temp = m_BlockList[i][j].CheckMyFamily();
                if (temp != null)
                {
                    // Candidates are normal blocks or frozen ones; other special blocks are
                    // activated by a single tap, not chained.
                    if (!temp.SpecialBlock || temp.SpecialBlockState == Block_Base.Special.FROZEN)
                    {
                        m_PosibleList.Add(temp);
                    }
                }
            }
        }

        if (m_PosibleList.Count != 0)
        {
            ChoiceHint();
        }
        else
        {
            // A mine at column 3 row 2 is added only if no usable special block already exists, so
            // a dead board still offers a move.
            if (!CheckHaveSpecialBlock())
            {
                m_BlockList[3][2].SetSpecialBlock(Block_Base.Special.MINE);
            }
        }
    }

    bool CheckHaveSpecialBlock()
    {
        for (int i = 0; i < m_BlockList.Length; i++)
        {
            // Frozen counts as special state but is not a usable special, so it is excluded here.
            if (m_BlockList[i].Exists(m => m.SpecialBlock && m.SpecialBlockState != Block_Base.Special.FROZEN))
                return true;
        }
        return false;
    }

    private void ChoiceHint()
    {
        int rand = Random.Range(0, m_PosibleList.Count);

        // Fills the hint list with one random candidate's chain; StartHint shows it after a delay.
        m_PosibleList[rand].CreateChainList(ref m_ChoiceHintBlockList);
        StartCoroutine("StartHint");
    }

    private IEnumerator StartHint()
    {
        // The hint appears only after 3 seconds idle; ClearHintEffect stops this coroutine when a
        // touch begins.
        yield return new WaitForSeconds(3.0f);

        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_37, false);

        for (int i = 0; i < m_ChoiceHintBlockList.Count; i++)
        {
            m_ChoiceHintBlockList[i].BlockEffect.gameObject.SetActive(true);


            TweenAlpha ta = m_ChoiceHintBlockList[i].TweenABlockEffect;
            ta.ResetToBeginning();
            ta.enabled = true;
        }
    }

    public void ClearHintEffect()
    {
        for (int i = 0; i < m_ChoiceHintBlockList.Count; i++)
        {
            m_ChoiceHintBlockList[i].BlockEffect.gameObject.SetActive(false);
            m_ChoiceHintBlockList[i].TweenABlockEffect.enabled = false;
            // Alpha is reset so the next hint tween starts from full visibility.
            m_ChoiceHintBlockList[i].BlockEffect.alpha = 1.0f;
        }

        StopCoroutine("StartHint");
    }

    public void StartCheckTouchBlock()
    {
        // Hides any visible hint before the touch session starts polling.
        ClearHintEffect();
        StartCoroutine("CheckTouchBlock");
    }

    private IEnumerator CheckTouchBlock()
    {
        while (true)
        {
            if (TouchFlag)
            {
                TouchInfomation info;
                if (CheckTouchPosition(out info))
                {
                    // A block is checked when nothing was touched yet, or when the finger moves to
                    // another block while the last one is not special, which ends chain growth
                    // after a special block.
                    if (m_LastTouchBlock == null ||
                       (m_LastTouchBlock != info.Block && !m_LastTouchBlock.SpecialBlock))
                    {
                        info.Block.Check();
                    }
                }
            }
            else
            {
                // When the touch ends the chain is resolved once and the polling coroutine exits.
                CheckResult();
                break;
            }
            // A 0.001 second wait returns after roughly one frame, so the raycast runs about once
            // per frame.
            yield return new WaitForSeconds(0.001f);
        }
    }

    private bool CheckTouchPosition(out TouchInfomation info)
    {
        info = new TouchInfomation();

        // Input.mousePosition is used, which also reflects the primary touch on mobile in Unity.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            // Hits on colliders without Block_Base are reported as no hit.
            if (hit.collider.transform.GetComponent<Block_Base>() != null)
            {
                info.Name = hit.collider.name.ToUpper();
                info.Block = hit.collider.transform.GetComponent<Block_Base>();
                info.Position = hit.point;
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    private void CheckResult()
    {
        // Clears the last touched block so the next session starts fresh.
        m_LastTouchBlock = null;
        //1칸에 대한 예외처리.
        if(m_TouchChainList.Count == 1 && m_TouchChainList[0].SpecialBlock && m_TouchChainList[0].SpecialBlockState != Block_Base.Special.FROZEN && m_TouchChainList[0].SpecialBlockState != Block_Base.Special.FEVER)
        {
            m_TouchChainList[0].EffectSpecialBlock();

            m_TouchChainList.Clear();
        }
        else if (m_TouchChainList.Count <= 2)
        {
            for (int i = 0; i < m_TouchChainList.Count; i++)
            {
                m_TouchChainList[i].EnableChangeLastBlock(false);
                StartCoroutine("StartHint");
            }
            m_TouchChainList.Clear();
        }
        else
        {
            // Index of the chain block that stays as a new special block instead of dying, or -1
            // for none.
            int specialnum = CreateSpecialBlock();
            // Bonus cost for the last block is the chain length minus two, e.g. a 5-block chain
            // gives 3.
            int score = m_TouchChainList.Count - 2;

            for (int i = 0; i < m_TouchChainList.Count; i++)
            {
                // During the gift guide the first chain block becomes a GIFT and each block goes
                // to the guide, so no block goes through the special-index or kill branches.
                if (TWGiftManager.Instance.BlockGiftIsAppear)
                {
                    if (specialnum != 0)
                    {
                        specialnum = -1;
                    }
                    if (i == 0)
                    {
                        m_TouchChainList[i].SetSpecialBlock(Block_Base.Special.GIFT);
                    }
                    TWGiftManager.Instance.SetStgGuideBlock(m_TouchChainList[i]);
                }
                else if(TWGiftManager.Instance.IsStgOneGuideSpecialMine())
                {
                    if (specialnum != 0)
                    {
                        specialnum = -1;
                    }
                    if( i == 0)
                    {
                        m_TouchChainList[i].SetSpecialBlock(Block_Base.Special.MINE);
                    }
                    TWGiftManager.Instance.SetStgGuideBlock(m_TouchChainList[i]);
                }
                else if (i == specialnum)
                {
                    m_TouchChainList[i].SetSpecialBlock(Block_Base.Special.NONE);
                }
                else
                {
                    m_TouchChainList[i].Alive = false;
                }

                // The first two blocks score with false and the rest with true, so only the blocks
                // beyond the minimum pair count as the extended part.
                if (i == 0 || i == 1)
                {
                    m_TouchChainList[i].SetScore(m_TouchChainList.Count, false);
                }
                else
                {
                    m_TouchChainList[i].SetScore(m_TouchChainList.Count, true);
                }

                // Bolts are pooled; if none is free the block still scores but no bolt flies.
                Bolt temp = ObjectContainer.FindUnusedBolt();
                if (temp != null)
                {
                    temp.Init(m_TouchChainList[i].Elemental, m_TouchChainList[i], i, m_TouchChainList.Count);
                }

                // Elemental is cast to an index into UnitInfoViewList, so elements map to unit
                // slots by enum value.
                UnitInfoView info = GameDataManager.Instance.m_cInGameUIControl.UnitInfoViewList[(int)m_TouchChainList[i].Elemental];
                if (info.Equip)
                {
                    // Only the last block carries the chain bonus; e.g. in a 5-chain blocks 0 to 3
                    // get 0 and block 4 gets 3.
                    if (i != m_TouchChainList.Count - 1)
                    {
                        m_TouchChainList[i].SetCostEffect(info, i, 0);
                    }
                    else
                    {
                        m_TouchChainList[i].SetCostEffect(info, i, score);
                    }
                }
            }
            if (!GameDataManager.Instance.m_bTutorialState && GameDataManager.Instance.m_cDefenceControl.GetCharacter != null)
            {
                // Outside the tutorial the character is told how many SPEAR blocks were in the
                // chain.
                GameDataManager.Instance.m_cDefenceControl.GetCharacter.BlockCheck(m_TouchChainList.FindAll(m => m.Elemental == GameManager.Elemental.SPEAR).Count);
            }

            // The same list instance is handed over; CheckFinishCrushEffect keeps its last block
            // and clears it.
            StartCoroutine(CheckFinishCrushEffect(m_TouchChainList));
        }

    }

    private int CreateSpecialBlock()
    {
        int specialnum = -1;
        // The recovery-item flag doubles the chance.
        int rand = GameDataManager.Instance.m_bInfinityRecoveryItemBlock ? 2 : 1;
        // Scales the fever gauge by chain length beyond three, e.g. gauge 4000 and a 5-chain give
        // (int)(4000 * 0.01 * 1) = 40; a 3-chain gives 0.
        int fevergage = (int)(GameDataManager.Instance.m_cGameManager.GetFeverGage * 0.01f * ((m_TouchChainList.Count - 3) * 0.5f));

        if(TWGiftManager.Instance.IsStgEasySpecialBlock())
        {
            specialnum = 0;
        }
        else
        {
            // At 100 or more the chance is capped at 20 percent per multiplier; below that it is a
            // fifth of the value, e.g. 40 gives 8 percent.
            float random = fevergage >= 100 ? MINE_BLOCK_ADD_COUNT * rand : fevergage * 0.2f * rand;
            if (random >= Random.Range(0f, 100f))
            {
                // The upper bound is exclusive, so the index is 0 to Count - 2 and never the
                // chain's last block.
                specialnum = Random.Range(0, m_TouchChainList.Count - 1);
            }
        }
        return specialnum;
    }

    public void StartFeverEffect()
    {
        // Both flags block crush-finish passes and auto mode until the fever board change ends.
        m_bEditorFeverFlag = true;
        m_bFeverBlockChange = true;

        GameDataManager.Instance.m_cInGameUIControl.GoFeverUI();

        StartCoroutine("ChangeFeverBlock");
    }

    IEnumerator ChangeFeverBlock()
    {
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_34, false);

        // Hints and random freezing are paused while the board turns into fever blocks.
        StopCoroutine("StartHint");
        StopCoroutine("Frozen");

        m_SpecialList.Clear();

        List<BaseUnit> list = new List<BaseUnit>();
        // Fever damage targets the living enemy units plus the boss.
        list.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy));
        list.Add(GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss);
        StartCoroutine(FeverDamageCoroutine(list));
        for (int i = 0; i < m_TotalBlockList.Count; i++)
        {
            // Non-frozen specials are recorded by column and row so RebuildBlockLine can put them
            // back after the repaint.
            if(m_TotalBlockList[i].SpecialBlockState != Block_Base.Special.FROZEN && m_TotalBlockList[i].SpecialBlock)
            {
                SpecialBlockList info = new SpecialBlockList();
                info.m_iLine = m_TotalBlockList[i].MyParentNum;
                info.m_iHeight = m_TotalBlockList[i].MyNumber;
                info.m_SpecialBlock = m_TotalBlockList[i].SpecialBlockState;

                m_SpecialList.Add(info);
            }
            m_TotalBlockList[i].SetFeverBlock();
        }

        // Waits until the last block in the flat list has finished turning, so the whole repaint
        // is done before blocks are killed.
        yield return StartCoroutine(WaitFeverChange(m_TotalBlockList[m_TotalBlockList.Count-1]));

        // Each block in the touch chain is killed and charged its fever cost one by one, 0.05
        // seconds apart.
        for (int i = 0; i < m_TouchChainList.Count; i++)
        {
            m_TouchChainList[i].Alive = false;
            m_TouchChainList[i].SetFeverCost();
            yield return new WaitForSeconds(0.05f);
        }
        StartCoroutine("Frozen");

        // Must be cleared before CheckFinishCrushEffect, which skips all work while it is set.
        m_bFeverBlockChange = false;
        StartCoroutine(CheckFinishCrushEffect(m_TouchChainList));

        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator FeverDamageCoroutine(List<BaseUnit> list)
    {
        // Timeline: effect appears at 1 s, hits land at 3.5, 4, 4.5 and 5 s, effect hides at 6 s.
        yield return new WaitForSeconds(1.0f);
        m_pfFeverEffect.SetActive(true);
        yield return new WaitForSeconds(2.0f);

        for (int i = 0; i < 4; i++)
        {
            yield return new WaitForSeconds(0.5f);
           
            // Four hits of a quarter each add up to the full fever damage per unit.
            SetFeverDamage(list);
        }

        yield return new WaitForSeconds(1.0f);

        m_pfFeverEffect.SetActive(false);
    }

    IEnumerator WaitFeverChange(Block_Base block)
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);
            // Polls every 0.05 seconds until the block's m_bChangeFever flag clears.
            if (!block.m_bChangeFever)
                break;
        }
    }

    private void SetFeverDamage(List<BaseUnit> list)
    {
        try
        {
            for (int i = 0; i < list.Count; i++)
            {
                // The Unity object check skips destroyed units, and dead units are skipped as
                // well.
                if (list[i] && list[i].GetAliveState)
                {
                    list[i].SetArcMove();
                    list[i].SetHp(m_iFeverDamage * 0.25f, null, false, true);
                }
            }
        }
        catch(System.Exception e)
        {
            Debug.LogError("Fever Damage Error : " + e.ToString());
        }
    }
    public void StopAllEvent()
    {
        StopCoroutine("StartHint");
        StopCoroutine("Frozen");
        for (int i = 0; i < m_TotalBlockList.Count; i++)
        {
            // Every block's frozen state is stopped, not only the ones being frozen by the
            // coroutine.
            m_TotalBlockList[i].StopFrozen(true);
        }
        StopCoroutine("ChangeFeverBlock");
        m_pfFeverEffect.SetActive(false);
    }

    public void CrushAllBlock()
    {
        StartCoroutine(CrushAllBlockCoroutine());
    }

    private IEnumerator CrushAllBlockCoroutine()
    {
        // Keeps auto mode from firing while the skill runs.
        m_bSkillStart = true;
        GameDataManager.Instance.m_cItemControl.ActiveTonadoEffect(true);

        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_30, false);

        StopCoroutine("StartHint");

        m_SpecialList.Clear();
        // Specials are saved for restore, then every block is switched to its unused state.
        for (int i = 0; i < m_TotalBlockList.Count; i++)
        {
            if(m_TotalBlockList[i].SpecialBlockState != Block_Base.Special.FROZEN && m_TotalBlockList[i].SpecialBlock)
            {
                SpecialBlockList info = new SpecialBlockList();
                info.m_iLine = m_TotalBlockList[i].MyParentNum;
                info.m_iHeight = m_TotalBlockList[i].MyNumber;
                info.m_SpecialBlock = m_TotalBlockList[i].SpecialBlockState;

                m_SpecialList.Add(info);
            }
            m_TotalBlockList[i].SetNotUsedBlock();
        }

        // Walks the element values 0 to 4 in order, clearing one element per pass.
        for (int i = 0; i < 5; i++)
        {
            List<Block_Base> tempList = new List<Block_Base>();
            for (int j = 0; j < m_TotalBlockList.Count; j++)
            {
                if (m_TotalBlockList[j].Elemental == (GameManager.Elemental)i)
                {
                    tempList.Add(m_TotalBlockList[j]);
                    // Every block of this element is scored as if part of a 3-chain.
                    m_TotalBlockList[j].SetScore(3, true);
                }
            }

            // Per-element bonus is the number of blocks of that element, given to that element's
            // last block.
            int score = tempList.Count;

            for (int j = 0; j < tempList.Count; j++)
            {
                tempList[j].Alive = false;

                Bolt temp = ObjectContainer.FindUnusedBolt();
                if (temp != null)
                {
                    temp.Init(tempList[j].Elemental, tempList[j], 0, 0);
                }

                UnitInfoView info = GameDataManager.Instance.m_cInGameUIControl.UnitInfoViewList[(int)tempList[j].Elemental];
                if (info.Equip)
                {
                    if (j != tempList.Count - 1)
                    {
                        tempList[j].SetCostEffect(info, j, 0);
                    }
                    else
                    {
                        tempList[j].SetCostEffect(info, j, score);
                    }
                }

                // Blocks of one element die 0.05 seconds apart, and elements are 0.3 seconds apart
                // except after the last.
                yield return new WaitForSeconds(0.05f);
            }

            // The killed blocks are gathered in the touch chain so one crush-finish pass waits for
            // the last of them.
            m_TouchChainList.AddRange(tempList);

            if (i != 4)
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        m_bSkillStart = false;
        StartCoroutine(CheckFinishCrushEffect(m_TouchChainList));

        GameDataManager.Instance.m_cItemControl.ActiveTonadoEffect(false);
    }

    public void StartMineBlockEffect()
    {
        // A mine crush starts only when no crush-finish pass is already running.
        if (!m_bMineEffecFlag)
        {
            StartCoroutine(CheckFinishCrushEffect(m_MineBlockList));
        }
    }

    private IEnumerator CheckFinishCrushEffect(List<Block_Base> list)
    {
        // Marks a pass as running; StartMineBlockEffect checks this to avoid overlapping passes.
        m_bMineEffecFlag = true;
        if (!m_bFeverBlockChange)
        {
            if (list.Count != 0)
            {
                // The last block is kept before the list is cleared, since its effect is the one
                // waited on; the mine list is kept because its blocks are still needed below.
                Block_Base temp = list[list.Count - 1];
                if (list != m_MineBlockList)
                    list.Clear();
                while (true)
                {
                    // Polls every 0.1 seconds until the last block's crush effect has finished.
                    if (temp.CheckCrushEffectFinish())
                    {
                        try
                        {
                            m_bEditorFeverFlag = false;

                            if (list == m_MineBlockList)
                            {
                                // Mine blocks are hidden, then each sends a bolt, scores as a
                                // 3-chain and adds a bonus of 1 to its cost effect.
                                for (int i = 0; i < m_MineBlockList.Count; i++)
                                {
                                    m_MineBlockList[i].gameObject.SetActive(false);
                                }

                                MineEffectFlag = false;

                                for (int i = 0; i < m_MineBlockList.Count; i++)
                                {
                                    Bolt bolt = ObjectContainer.FindUnusedBolt();
                                    if (bolt != null)
                                    {
                                        bolt.Init(m_MineBlockList[i].Elemental, m_MineBlockList[i], 0, 3);
                                    }

                                    m_MineBlockList[i].SetScore(3, true);

                                    UnitInfoView info = GameDataManager.Instance.m_cInGameUIControl.UnitInfoViewList[(int)m_MineBlockList[i].Elemental];
                                    if (info.Equip)
                                    {
                                        m_MineBlockList[i].SetCostEffect(info, i, 1);
                                    }
                                }

                                m_MineBlockList.Clear();
                            }
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError("CheckFinishCrushBlockError : " + e.ToString());
                        }

                        // Runs after the try, so the board is refilled and the flag cleared even
                        // if the mine handling threw.
                        RebuildBlockLine();
                        m_bMineEffecFlag = false;

                        // After each finished crush the gift manager may open its tutorial or
                        // stage block guides.
                        TWGiftManager.Instance.OpenTutorial(200);
                        TWGiftManager.Instance.StgTwoBlockGiftGuide();
                        TWGiftManager.Instance.StgThreeBlockGiftGuide();
                        break;
                    }

                    yield return new WaitForSeconds(0.1f);
                }

            }
            else
            {
                // With nothing to wait for the board is refilled at once.
                RebuildBlockLine();
                MineEffectFlag = false;
                m_bMineEffecFlag = false;
            }
        }
    }

    public void RebuildBlockLine()
    {
        for (int j = 0; j < m_BlockList.Length; j++)
        {
            // A fresh zeroed array, so both calls below receive 0 as the count.
            int[] temp = new int[7];
            // Dead blocks must be replaced before MoveBlock renumbers and tweens the column.
            RepositionBlock(j, temp[j]);
            MoveBlock(j, temp[j]);
        }

        if(m_SpecialList.Count != 0)
        {
            for(int i = 0; i < m_SpecialList.Count; i++)
            {
                // Saved specials are reapplied to whatever block now occupies the same column and
                // row.
                BlockList[m_SpecialList[i].m_iLine][m_SpecialList[i].m_iHeight].SetSpecialBlock(m_SpecialList[i].m_SpecialBlock);
            }
            m_SpecialList.Clear();
        }

        for (int i = 0; i < m_tUnUsedBlocks.childCount; i++)
        {
            Block_Base temp = m_tUnUsedBlocks.GetChild(i).GetComponent<Block_Base>();
            // Pooled blocks that are finished and not alive are deactivated.
            if(temp != null && temp.CheckDisable && !temp.Alive)
            {
                temp.gameObject.SetActive(false);
            }
        }

        CheckAllBlockFamily();
        // A fever requested during the crush starts only after the board is rebuilt.
        if (m_bFeverMode)
        {
            m_bFeverMode = false;
            StartFeverEffect();
        }
    }

    /// <summary>
    /// Replaces each dead block in a column with a pooled one at the top.
    /// </summary>
    private void RepositionBlock(int num, int count)
    {
        Transform parent = m_tGamePanel.FindChild(num.ToString());

        // RemoveAt(i) then Insert(0) keeps the count and shifts blocks 0 to i-1 down by one, so
        // the next index still holds the next unvisited block and each original block is checked
        // once.
        for (int i = 0; i < m_BlockList[num].Count; i++)
        {
            if (m_BlockList[num][i].Alive == false)
            {
                // The dead block goes back under the unused panel and leaves both lists.
                m_BlockList[num][i].transform.parent = m_tUnUsedBlocks;
                m_TotalBlockList.Remove(m_BlockList[num][i]);
                m_BlockList[num].RemoveAt(i);
                n_count++;

                Block_Base temp = ObjectContainer.FindUnusedBlock();
                // The new block is parented to this column's panel and tagged with the column
                // index.
                temp.SetInfo(parent, num, false);
                m_BlockList[num].Insert(0, temp);
                m_TotalBlockList.Add(temp);
                // Increments only the local copy; the caller's count is not changed.
                count++; 
            }

        }
    }
    private void MoveBlock(int num, int count)
    {
        float toY = 0;
        float fromY = 0;

        bool widthFlag = true;
        if (num % 2 != 0)
        {
            widthFlag = false;
        }

        for (int i = 0; i < m_BlockList[num].Count; i++)
        {
            Transform tBar = m_BlockList[num][i].transform;

            tBar.name = i.ToString();
            // Rows are renumbered top to bottom after refill so MyNumber matches the list index.
            m_BlockList[num][i].MyNumber = i;

            float tempVal = m_iBlockHeight;

            if (widthFlag)
            {
                // Even columns start half a cell lower than odd ones, matching the initial layout.
                tempVal = m_iBlockHeight / 2;
            }

            bool flag = false;

            // Blocks not Alive at this point are treated as new: marked alive and dropped in from
            // above the column.
            if (!m_BlockList[num][i].Alive)
            {
                m_BlockList[num][i].Alive = true;
                toY = -tempVal - i % 7 * m_iBlockHeight;
                // With count 0, row 0 starts at 50 + 111 = 161 and row 1 at 50 in an even column;
                // odd columns use -2.5 instead of 50.
                fromY = 50 + (count - i + 1) * m_iBlockHeight;
                if (!widthFlag)
                {
                    fromY = -2.5f + (count - i + 1) * m_iBlockHeight;
                }
                flag = true;
            }
            else
            {
                toY = -tempVal - i % 7 * m_iBlockHeight;
                fromY = tBar.localPosition.y;
                // Surviving blocks tween only if they are not already at their target row.
                if (tBar.localPosition.y != toY)
                {
                    flag = true;
                }
            }

            if (flag)
            {
                // The block is snapped to the start point so the tween does not jump from its old
                // spot.
                m_BlockList[num][i].transform.localPosition = new Vector3(0, fromY, 0);

                TweenPosition temp = m_BlockList[num][i].TweenP;
                temp.method = UITweener.Method.BounceIn;
                temp.from = new Vector3(0, fromY, 0);
                temp.to = new Vector3(0, toY, 0);

                temp.ResetToBeginning();
                temp.enabled = true;
            }
        }
    }
    private void AddScore(int score)
    {
        // The score multiplier is the gauge divided by 1000, at least 1; e.g. 2500 gives 2, 800
        // gives 1.
        int fevergage = GameDataManager.Instance.m_cGameManager.GetFeverGage * 0.001f < 1.0f ? 1 : (int)(GameDataManager.Instance.m_cGameManager.GetFeverGage * 0.001f);

        // Every score point adds 150 to the fever gauge.
        GameDataManager.Instance.m_cGameManager.AddFeverGage(score * 150);
        GameDataManager.Instance.m_cGameManager.AddScore(score * fevergage);
    }
    public void AddComboCount()
    {
        // The first hit of a run shows the combo UI; later hits only raise the count.
        if(m_iComboCount == 0)
        {
            m_iComboCount = 1;
            GameDataManager.Instance.m_cInGameUIControl.SetCombo(true);
        }
        else
        {
            m_iComboCount++;
        }

        GameDataManager.Instance.m_cInGameUIControl.ChangeComboCount(m_iComboCount, m_iComboCount == 1 ? 0.2f : 0);

        // Restarting the timer means the combo ends only after a full delay with no new hit.
        StopCoroutine("CheckCombo");
        StartCoroutine("CheckCombo");
    }

    private IEnumerator CheckCombo()
    {
        // The combo lasts 2 seconds after the last hit, plus 10 more if fever is active when that
        // wait ends.
        yield return new WaitForSeconds(m_iComboDelay);

        if (GameDataManager.Instance.m_cGameManager.GetFeverMode)
        {
            yield return new WaitForSeconds(10.0f);
        }

        GameDataManager.Instance.m_cInGameUIControl.SetCombo(false);
        int maxcombo = int.Parse(gFunction.DescriptionMD5(m_sMaxCombo));
        // The stored max is raised only if this run beat it, then stored again as an encoded
        // string.
        maxcombo = maxcombo < m_iComboCount ? m_iComboCount : maxcombo;
        m_sMaxCombo = gFunction.EnscriptionMD5(maxcombo.ToString());
        m_iComboCount = 0;
    }

    #region Properties
    public Transform UnusedBlocks
    {
        get { return m_tUnUsedBlocks; }
    }

    public Transform ThrowArea
    {
        get { return m_tThrowArea; }
    }

    public Transform MultyEffectZone
    {
        get { return m_tMultyEffectZone; }
    }

    public Transform FeverTarget
    {
        get { return m_tFeverTarget; }
    }

    public List<Block_Base>[] BlockList
    {
        get { return m_BlockList; }
    }

    public int[] UsedBlockCountList
    {
        get { return m_iUseBlockCountList; }
    }

    public int MineBlockAddCount
    {
        get { return MINE_BLOCK_ADD_COUNT; }
    }

    public bool TouchFlag
    {
        get { return m_bTouchFlag; }
        set { m_bTouchFlag = value; }
    }

    public Block_Base LastTouchBlock
    {
        get { return m_LastTouchBlock; }
        set { m_LastTouchBlock = value; }
    }

    public List<Block_Base> TouchChainList
    {
        get { return m_TouchChainList; }
    }

    public List<Block_Base> MineBlockList
    {
        get { return m_MineBlockList; }
    }

    public bool MineEffectFlag
    {
        get { return m_bEffectFlag; }
        set { m_bEffectFlag = value; }
    }

    public bool FeverMode
    {
        get { return m_bFeverMode; }
        set { m_bFeverMode = value; }
    }

    public PuzzleObjectContainer ObjectContainer
    {
        get { return m_ObjectContainer; }
        set { m_ObjectContainer = value; }
    }

    public int MaxCombo
    {
        // Decodes the stored string on each read; it starts as the encoding of "0".
        get { return int.Parse(gFunction.DescriptionMD5(m_sMaxCombo)); }
    }

    public int GetFeverDamage
    {
        get { return m_iFeverDamage; }
    }
    #endregion

    public void OnDestroy()
    {
        GameDataManager.Instance.m_cPuzzleGameControl = null;

        m_ObjectContainer = null;

        m_pBlock = null;
        m_pBolt = null;
        m_pCrushEffect = null;
        m_pfFeverEffect = null;

        // Stops the crush-all sound in case the skill was still playing.
        GameDataManager.Instance.m_cSoundControl.StopEffectAudio(SoundControl.PlayAudioName.SFX_30);
    }

    public void StartAuto()
    {
        m_bAutoMode = true;
        // Speeds up the game; since WaitForSeconds uses scaled time, auto crush delays shrink too.
        Time.timeScale = GameDataManager.Instance.m_fAutoGameSpeed;

        // Stopping first keeps only one auto loop running.
        StopCoroutine("StartAutoCrush");
        StartCoroutine("StartAutoCrush");
    }

    public void StopAuto()
    {
        m_bAutoMode = false;
        Time.timeScale = 1.0f;

        StopCoroutine("StartAutoCrush");
    }

    IEnumerator StartAutoCrush()
    {
        List<Block_Base> choicelist = new List<Block_Base>();
        List<Block_Base> newlist = new List<Block_Base>();

        while (true)
        {
            yield return new WaitForSeconds(GameDataManager.Instance.m_fAutoCrushSpeed);

            // The game finishing restores normal speed and ends the loop.
            if (GameDataManager.Instance.m_cGameManager.GameFinished)
            {
                Time.timeScale = 1.0f;
                break;
            }

            // No move is made during the fever repaint or the crush-all skill.
            if (!m_bEditorFeverFlag && !m_bSkillStart)
            {
                bool checkSpecial = false;
                ClearHintEffect();

                // Refreshes the candidate list so the choice below uses the current board.
                CheckAllBlockFamily();
                for (int i = 0; i < m_BlockList.Length; i++)
                {
                    // A usable special block, found by column order, is fired before any chain is
                    // considered.
                    if (m_BlockList[i].Exists(m => m.SpecialBlock && m.SpecialBlockState != Block_Base.Special.FROZEN))
                    {
                        m_BlockList[i].Find(m => m.SpecialBlock && m.SpecialBlockState != Block_Base.Special.FROZEN).EffectSpecialBlock();
                        checkSpecial = true;
                        break;
                    }
                }

                if (!checkSpecial)
                {
                    choicelist.Clear();

                    for (int i = 0; i < m_PosibleList.Count; i++)
                    {
                        newlist.Clear();

                        m_PosibleList[i].CreateChainList(ref newlist);

                        // Keeps the longest chain; on a tie the earlier candidate wins. A copy is
                        // taken because newlist is reused.
                        if (newlist.Count > choicelist.Count)
                        {
                            choicelist = new List<Block_Base>(newlist);
                        }
                    }
                    m_TouchChainList.AddRange(choicelist);
                    // Goes through the same resolution as a player touch, so chains shorter than
                    // three are released.
                    CheckResult();
                }
            }
        }
    }
}

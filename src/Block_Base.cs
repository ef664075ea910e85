/*
 * Drives one block of the puzzle grid: it builds its sprites and tweens, takes part in touch
 * chains, and runs the special effects (summon, paint, mine, heal, gift, frozen, fever) and the
 * cost and score effects that fly from it. Start caches child references and wires tween
 * callbacks, Init sizes the visuals, and SetInfo recycles the block with a random elemental drawn
 * from the static list that SetCreateBlock must fill first. OnPress and Check feed the
 * controller's TouchChainList and LastTouchBlock, while CheckMyFamily fills the two neighbour
 * lists that CreateChainList, paint, mine and frozen spreading read. Setting Alive to false starts
 * CrushEffect, and the image color tween's finish callback later deactivates the block unless a
 * special effect or the mine list still holds it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Block_Base : MonoBehaviour 
{
	/// <summary>
	/// Value order matters: SetSpecialBlock casts Random.Range(1, 5), which yields 1 to 4, to this
	/// enum, so a random pick is always SUMMON, PAINT, MINE or HEAL.
	/// </summary>
	public enum Special 
	{
		NONE, SUMMON, PAINT, MINE, HEAL, FROZEN, FEVER, GIFT,
	}
	
	#region Private field
	
	/// <summary>
	/// Root of the paint effect, turned on by SetPaintEffect and turned off again by the Effect_2
	/// tween's finish callback set up in Start.
	/// </summary>
	private GameObject m_gPaintEffect;	
	
	private UISprite sp_Image;
	private UISprite sp_Effect;
	private UISprite sp_BowImage;
	private UISprite sp_Ice;
	private UISprite sp_CrushEffect;
	private UISprite sp_WhiteEffect;
	private UISprite sp_CrushCircle;
	private UISprite sp_Line;
	private UISprite sp_LineSpot;
	private UISprite sp_Break;
	
	private UISpriteAnimation ef_CrushBlock;
	private UISpriteAnimation ef_IceCrush;
	
	private TweenColor m_ImageTweenC;
	private TweenAlpha m_taPaintEffect1;
	private TweenAlpha m_taPaintEffect2;
	private TweenAlpha m_taCircle;
	private TweenAlpha m_taWhiteEffect;
	private TweenScale m_tsPaintEffect2;
	private TweenScale m_tsImage;
	private TweenScale m_tsCircle;
	private TweenPosition m_TweenP;
	
	
	
	private PuzzleGameControl m_Control;
	
	private GameManager.Elemental m_Elemental;
	
	/// <summary>
	/// False while the block sits in the current touch chain (EnableChangeLastBlock) and true
	/// otherwise; SetFrozenBlock only freezes blocks whose flag is true.
	/// </summary>
	private bool m_bPushFlag;
	/// <summary>
	/// True when the column number is even; it picks which neighbour offsets Check and
	/// CheckMyFamily use, since neighbouring columns are staggered by half a row.
	/// </summary>
	private bool m_bEvenCheck;
	private bool m_bAlive;
	
	/// <summary>
	/// Set by SetFeverCost so that the shared cost tween callback consumes it once and skips the
	/// cost award.
	/// </summary>
	private bool m_bFeverFlag;
	
	/// <summary>
	/// Column index into the controller's BlockList, followed by the row index within that column.
	/// </summary>
	private int m_iParentNum;
	private int m_iMyNum;	
	
	/// <summary>
	/// Neighbours with the same elemental that are plain or frozen, rebuilt by each CheckMyFamily
	/// call.
	/// </summary>
	private List<Block_Base> m_MyChainAround = new List<Block_Base>();
	/// <summary>
	/// Every neighbour CheckMyFamily visited, whatever its type; paint, mine and frozen spreading
	/// read this list.
	/// </summary>
	private List<Block_Base> m_MyFamilyAround = new List<Block_Base>();
	
	//블럭 생성 시 사용할 속성리스트
	private static List<GameManager.Elemental> m_CreateBlockList;
	
	/// <summary>
	/// Sprite size factors applied to the collider size in Init; for example, a 100 by 100 block
	/// gets a 106 by 90 image, since 106.2 truncates to 106.
	/// </summary>
	private float m_fWidthPlus = 1.062f;
	private float m_fHeightPlus = 0.9f;
	#endregion
	
	#region Special member	
	
	/// <summary>
	/// True while the block holds a special or is frozen; such blocks stay out of chains unless
	/// frozen (CheckChain).
	/// </summary>
	private bool m_bSpecialBlock;
	private bool m_bFrozenState;
	
	private Special m_SpeacialState;
	
	#endregion
	
	#region Cost effect member
	
	/// <summary>
	/// Guards Start so that Init can force the caching before Unity calls Start, without running it
	/// twice.
	/// </summary>
	private bool m_bInit;
	private bool m_bThisPush;
	
	//구한 비용
	private int m_iAddCost;
	
	//이전 블럭의 타입 비용획득 이펙트에서 사용
	private GameManager.Elemental m_LastElemental;
	
	/// <summary>
	/// View that receives the cost effect; SetCostEffect assigns it and the tween callback calls
	/// StartGetCostEffect on it.
	/// </summary>
	private UnitInfoView m_TargetCostEffect;
	
	private Spin m_BlockSpin;
	#endregion
	
	/// <summary>
	/// True while this block's special effect runs; OnPress refuses to start a chain while it is
	/// set, and the end of each effect clears it.
	/// </summary>
	private bool m_bSpecialStart;
	
	/// <summary>
	/// Taps landed on the frozen block; FrozenCount resets it, and OnPress breaks the ice on the
	/// second tap.
	/// </summary>
	private int m_iFrozenCount;
	
	/// <summary>
	/// True during the one second spin of ChangeFeverBlock.
	/// </summary>
	public bool m_bChangeFever;
	
	#region Property
	
	/// <summary>
	/// Blocks in the controller's mine list count as finished once their color fade has stopped;
	/// any other block reports finished at once.
	/// </summary>
	public bool CheckCrushEffectFinish()
	{
		//폭발중
		if(m_Control.MineBlockList.Contains(this))
			return !m_ImageTweenC.enabled;
		return true;
	}
	
	/// <summary>
	/// True once the crush color tween has stopped; ResetEffect also disables it, so an idle block
	/// reads true.
	/// </summary>
	public bool CheckDisable
	{
		get{return !m_ImageTweenC.enabled;}
	}
	
	public PuzzleGameControl MyControl
	{
		get{return m_Control;}
		set{m_Control = value;}
	}
	
	public GameManager.Elemental Elemental
	{
		get{return m_Elemental;}
	}
	
	public UISprite BlockEffect
	{
		get{return sp_WhiteEffect;}
	}
	
	public TweenAlpha TweenABlockEffect
	{
		get{return m_taWhiteEffect;}
	}
	
	public UISprite BowImage
	{
		get{return sp_BowImage;}
	}
	
	public Special SpecialBlockState
	{
		get{return m_SpeacialState;}
		set{m_SpeacialState = value;}	
	}
	
	public bool SpecialBlock
	{
		get{return m_bSpecialBlock;}
		set{m_bSpecialBlock = value;}
	}
	
	/// <summary>
	/// Setting true reactivates the object, but setting false doesn't hide it right away: it runs
	/// CrushEffect, and the color tween callback deactivates the object later.
	/// </summary>
	public bool Alive
	{
		get{return m_bAlive;}
		set 
		{
			m_bAlive = value;
			if(m_bAlive)
			{				
				gameObject.SetActive(m_bAlive);
			}
			else
			{
				CrushEffect();
			}
		}
	}
	
	public int MyNumber
	{
		get{ return m_iMyNum; }
		set{ m_iMyNum = value; }
	}
	
	public int MyParentNum
	{
		get{ return m_iParentNum; }
		set{ m_iParentNum = value; }
	}	
	
	public TweenPosition TweenP
	{
		get{ return m_TweenP; }
	}
	
	#endregion
	
	#region Block start
	
	/// <summary>
	/// Every child path named here must exist under the block, because each lookup result is used
	/// without a null check.
	/// </summary>
	public void Start()
	{
		if(!m_bInit)
		{
			m_bInit = true;
			sp_Image = transform.FindChild("sp_Image").GetComponent<UISprite>();
			sp_Effect = transform.FindChild("sp_Image/sp_Effect").GetComponent<UISprite>();
			sp_BowImage = transform.FindChild("sp_Bolt").GetComponent<UISprite>();
			sp_Ice = transform.FindChild("sp_Ice").GetComponent<UISprite>();
			sp_CrushEffect = transform.FindChild("sp_CrushEffect").GetComponent<UISprite>();
			sp_WhiteEffect = transform.FindChild("sp_WhiteEffect").GetComponent<UISprite>();
			sp_CrushCircle = transform.FindChild("sp_CrushCircle").GetComponent<UISprite>();
			sp_Line = transform.FindChild("sp_Line").GetComponent<UISprite>();
			sp_LineSpot = transform.FindChild("sp_LineSpot").GetComponent<UISprite>();
			sp_Break = transform.FindChild("sp_Ice/sp_Break").GetComponent<UISprite>();
			m_gPaintEffect = transform.FindChild("Paint").gameObject;			
			m_tsImage = sp_Image.GetComponent<TweenScale>();
			m_tsCircle = sp_CrushCircle.GetComponent<TweenScale>();
			
			m_taCircle = sp_CrushCircle.GetComponent<TweenAlpha>();
			m_taPaintEffect1 = transform.FindChild("Paint/Effect_1").GetComponent<TweenAlpha>();
			m_taPaintEffect2 = transform.FindChild("Paint/Effect_2").GetComponent<TweenAlpha>();			
			m_tsPaintEffect2 = transform.FindChild("Paint/Effect_2").GetComponent<TweenScale>();
			m_taWhiteEffect = transform.FindChild("sp_WhiteEffect").GetComponent<TweenAlpha>();
			
			// When Effect_1 ends, its sprite is hidden through alpha, not by deactivation.
			m_taPaintEffect1.SetOnFinished(new EventDelegate(delegate()
				{
					m_taPaintEffect1.GetComponent<UISprite>().alpha = 0f;
				}));
			
			// When Effect_2 ends the paint effect is over: the state returns to NONE, the root is
			// hidden, and all three paint tweens are rewound and re-enabled so they play again the
			// next time the root is activated.
			m_taPaintEffect2.SetOnFinished(new EventDelegate(delegate()
				{						
					m_SpeacialState = Special.NONE;
					m_gPaintEffect.gameObject.SetActive(false);
					
					m_taPaintEffect1.ResetToBeginning();
					m_taPaintEffect1.enabled = true;
					
					m_taPaintEffect2.ResetToBeginning();
					m_taPaintEffect2.enabled = true;
					
					m_tsPaintEffect2.ResetToBeginning();
					m_tsPaintEffect2.enabled = true;
				}));
			
			m_TweenP = gameObject.GetComponent<TweenPosition>();
			m_BlockSpin = gameObject.GetComponent<Spin>();
			
			ef_CrushBlock = sp_CrushEffect.transform.GetComponent<UISpriteAnimation>();			
			ef_IceCrush = transform.FindChild("sp_IceCrush").GetComponent<UISpriteAnimation>();			
			
			m_ImageTweenC = sp_Image.GetComponent<TweenColor>();
			// Runs when the crush fade ends. Plain, frozen and mine blocks are deactivated here
			// unless the mine list still holds them, and other specials are left active for their
			// own effect code to hide.
			m_ImageTweenC.SetOnFinished(new EventDelegate(delegate(){
				ef_CrushBlock.gameObject.SetActive(false);
				sp_CrushCircle.gameObject.SetActive(false);
				if(m_SpeacialState == Special.FROZEN || m_SpeacialState == Special.MINE || !m_bSpecialBlock)
				{
					if(!m_Control.MineBlockList.Contains(this))
					{
						gameObject.SetActive(false);
						m_bSpecialStart = false;
					}
				}
				sp_CrushEffect.spriteName = "effect_break1";
			}));
		}		
	}
	#endregion
	
	#region 블락 초기화 함수
	
	/// <summary>
	/// 블락 초기화 처리-width,height는 블럭의 크기
	/// </summary>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	public void Init(int width, int height) 
	{
		// Init can run before Unity's Start, so the caching is forced here because every line
		// below needs it.
		if(!m_bInit)
		{
			Start();
		}
		// The collider takes the raw size and the sprites take the scaled sizes, so touch areas
		// don't overlap while the images may.
		gameObject.GetComponent<BoxCollider>().size = new Vector3(width, height, 0f);
		
		sp_Image.SetDimensions((int)(width*m_fWidthPlus), (int)(height*m_fHeightPlus));		
		sp_WhiteEffect.SetDimensions((int)(width*m_fWidthPlus), (int)(height*m_fHeightPlus));
		
		// The ice is drawn 1.1 times wider and 1.2 times taller than the image; a width of 100
		// gives (int)(100*1.062*1.1) = 116.
		sp_Ice.SetDimensions((int)(width*m_fWidthPlus*1.1f), (int)(height*m_fHeightPlus*1.2f));
		sp_Ice.SetDimensions((int)(width*m_fWidthPlus*1.1f), (int)(height*m_fHeightPlus*1.2f));
		
		// The crack and ice shatter sprites are 1.8 times the image size, so they spill over onto
		// neighbouring blocks.
		sp_Break.SetDimensions((int)(width*m_fWidthPlus*1.8f), (int)(height*m_fHeightPlus*1.8f));
		ef_IceCrush.GetComponent<UISprite>().SetDimensions((int)(width*m_fWidthPlus*1.8f), (int)(height*m_fHeightPlus*1.8f));
		
		sp_BowImage.SetDimensions((int)(width*m_fWidthPlus*1.5f), (int)(height*m_fHeightPlus*1f));
		
		sp_Effect.SetDimensions((int)(width*m_fWidthPlus*1.25f), (int)(height*m_fHeightPlus*1.25f));
		
		// The crush burst is twice the image size in both directions.
		sp_CrushEffect.SetDimensions((int)(width*m_fWidthPlus*2), (int)(height*m_fHeightPlus*2));
	}
	
	/// <summary>
	/// 블럭 초기화 방식 결정, parentNum는 열 번호 각 블럭의 열마다 본인의 번호를 부여해야한다
	/// </summary>
	/// <param name='parent'>
	/// Parent.
	/// </param>
	/// <param name='parentNum'>
	/// Parent number.
	/// </param>
	/// <param name='alive'>
	/// Alive.
	/// </param>
	public void SetInfo(Transform parent, 
		int parentNum, bool alive = false) 
	{
		// Call this only after Init, because ResetEffect uses the references cached in Start.
		m_iParentNum = parentNum;
		// Writes the field directly rather than through Alive, so no crush effect starts while
		// recycling.
		m_bAlive = alive;	
		m_bPushFlag = true;
		m_bSpecialStart = false;
		//부모 GameObject할당
		transform.parent = parent;
		collider.enabled = true;
		gameObject.SetActive(true);
		SpecialBlock = false;
		m_SpeacialState = Special.NONE;
		// Clears any glow, ice, crush or spin left over from the block's previous life.
		ResetEffect();
		
		sp_CrushEffect.gameObject.SetActive(false);
		//열번호가 짝수이면 Odd
		if (m_iParentNum % 2 == 0) 
		{
			// Marks the column as even so neighbour offsets can be chosen; for example, column 4
			// sets true and column 3 sets false.
			m_bEvenCheck = true;
		}
		else 
		{
			m_bEvenCheck = false;
		}	
		// Needs m_CreateBlockList, which SetCreateBlock fills.
		SetBlockElemental();
	}
	
	/// <summary>
	/// 이펙트 리셋
	/// </summary>
	private void ResetEffect()
	{
		// Returns the visuals to the idle state, and disabling the color tween makes CheckDisable
		// read true.
		sp_Effect.gameObject.SetActive(false);
		sp_LineSpot.gameObject.SetActive(false);
		sp_Line.gameObject.SetActive(false);
		sp_Image.alpha = 1f;
		
		sp_WhiteEffect.gameObject.SetActive(false);
		m_taWhiteEffect.enabled = false;
		sp_WhiteEffect.alpha = 1f;
		sp_Ice.gameObject.SetActive(false);
		
		m_ImageTweenC.enabled = false;
		sp_Image.color = Color.white;
		
		ef_CrushBlock.gameObject.SetActive(false);
		sp_CrushCircle.gameObject.SetActive(false);
		ef_IceCrush.gameObject.SetActive(false);
		
		sp_Break.gameObject.SetActive(false);
		
		// Stops the fever spin and zeroes the rotation it may have left.
		m_BlockSpin.enabled = false;
		transform.localEulerAngles = Vector3.zero;
	}
	
	/// <summary>
	/// 생성할 블럭 타입 설정
	/// </summary>
	/// <param name='list'>
	/// リスト.
	/// </param>
	public static void SetCreateBlock(List<GameManager.Elemental> list)
	{
		// Rebuilds the list from all five elementals, then removes each one named in the argument;
		// Remove ignores values that are absent or repeated.
		m_CreateBlockList = new List<GameManager.Elemental>();
		
		m_CreateBlockList.Add(GameManager.Elemental.SWORD);
		m_CreateBlockList.Add(GameManager.Elemental.FIST);
		m_CreateBlockList.Add(GameManager.Elemental.SPEAR);
		m_CreateBlockList.Add(GameManager.Elemental.ARROW);
		m_CreateBlockList.Add(GameManager.Elemental.MAGIC);
		
		for (int i = 0; i < list.Count; i++)
		{
			// If every elemental gets removed, SetBlockElemental has an empty list to index.
			m_CreateBlockList.Remove(list[i]);
		}		
	}	

	/// <summary>
	/// 블럭 타입 설정
	/// </summary>
	private void SetBlockElemental()
	{
		// The integer Range excludes its maximum, so each remaining elemental is equally likely.
		int number = UnityEngine.Random.Range(0, m_CreateBlockList.Count);
		
		m_Elemental = m_CreateBlockList[number];			
		
		// The sprite name comes from the enum name, for example "Block_SWORD".
		sp_Image.spriteName = "Block_"+m_Elemental;
	}
	
	#endregion

	#region 블록 선택 관련 처리
	
	/// <summary>
	/// Ignored in auto mode, and reads the mouse button state directly to tell a press from a
	/// release.
	/// </summary>
	public void OnPress()
	{
		if(!m_Control.m_bAutoMode)
		{
			if(Input.GetMouseButtonDown(0))
			{
				// A chain starts only when no touch, special effect or mine effect is running and
				// the block isn't frozen or fever.
				if(!m_Control.TouchFlag && !m_bSpecialStart
					&& !GameDataManager.Instance.m_cPuzzleGameControl.MineEffectFlag
					&& m_SpeacialState != Special.FROZEN
					&& m_SpeacialState != Special.FEVER)
				{
					m_Control.TouchFlag = true;
					m_Control.StartCheckTouchBlock();
				}
				//얼음 블럭 깨기 - 이벤트는 정식화면에서 뿌리는거다 이벤트가 시작되면 블럭은 상호작용을 불허
				if(m_SpeacialState == Special.FROZEN)
				{
					// The first tap shows the crack sprite; the frame name then follows the tap
					// count, so the second tap pushes the count to 2 and breaks the ice.
					if(m_iFrozenCount == 0)
					{
						sp_Break.gameObject.SetActive(true);
					}
					
					sp_Break.spriteName = "effect_ice_break"+m_iFrozenCount;
					m_iFrozenCount++;
					GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_33);
					if(m_iFrozenCount > 1)
					{
						StopFrozen();
					}
				}
			}
			else if(Input.GetMouseButtonUp(0))
			{
				// Releasing the button clears the touch flag so the next press can start a chain.
				m_Control.TouchFlag = false;
			}
		}
	}
	
	/// <summary>
	/// 블럭 이펙트 처리-LineSpot와 tween scale 
	/// </summary>
	public void Check()
	{
		//비교하는 블럭 없으면 체인 시작
		if (m_Control.LastTouchBlock == null)
		{
			// With no last block, this block starts the chain.
			EnableChangeLastBlock(true);
		}
		else if (m_Control.LastTouchBlock.m_Elemental == m_Elemental && !SpecialBlock)
		{
			// Column and row differences to the last touched block; only the same elemental, on a
			// block that isn't special, can join.
			int nLastParent = m_Control.LastTouchBlock.m_iParentNum - m_iParentNum;
			int numLast = m_Control.LastTouchBlock.m_iMyNum - m_iMyNum;

			if (nLastParent == 0)
			{
				// In the same column, only the rows directly above and below are adjacent.
				if (numLast == -1 || numLast == 1)
				{
					EnableChangeLastBlock(true);
				}
			}
			else if (nLastParent == -1 || nLastParent == 1)
			{
				// Between neighbouring columns the accepted row offsets depend on parity. For
				// example, this block at column 2, row 3 accepts a last block at column 3, row 2,
				// because numLast is -1 and the column is even.
				if (m_bEvenCheck && (numLast == 0 || numLast == -1) || !m_bEvenCheck && (numLast == 0 || numLast == 1))
				{
					EnableChangeLastBlock(true);
				}
			}
		}		
	}
	
	/// <summary>
	/// 이펙트 표시
	/// </summary>
	/// <param name='ts'>
	/// Ts.
	/// </param>
	public void SetLine(Transform ts)
	{
		// Aims this block's line sprite along the vector from ts to this block;
		// EnableChangeLastBlock calls it on the previous block, passing the new block.
		Vector3 lastDirection = transform.position - ts.position;
		
		sp_Line.transform.up = lastDirection.normalized;
		sp_Line.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// 터치된 블록인지 체크
	/// </summary>
	/// <param name='enable'>
	/// Enable.
	/// </param>
	public void EnableChangeLastBlock(bool enable)
	{
		if(enable)
		{
			// A block already in the chain is ignored, so sliding back over it adds nothing.
			if(!m_Control.TouchChainList.Contains(this))
			{
				GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_6);
				if(m_Control.LastTouchBlock != null)
				{
					// The previous block's line must be drawn before LastTouchBlock is replaced.
					m_Control.LastTouchBlock.SetLine(transform);
				}
				
				m_Control.LastTouchBlock = this;
				
				sp_Effect.gameObject.SetActive(true);
				sp_LineSpot.gameObject.SetActive(true);
				// The delay is reset to 0 because SetPaintEffect leaves it at 0.3 seconds.
				m_tsImage.delay = 0f;
				m_tsImage.ResetToBeginning();
				m_tsImage.enabled = true;
				m_bPushFlag = false;				
				m_Control.TouchChainList.Add(this);
			}
		}
		else
		{
			// Only the highlight is cleared; the block is not removed from TouchChainList here.
			sp_Effect.gameObject.SetActive(false);
			sp_Line.gameObject.SetActive(false);
			sp_LineSpot.gameObject.SetActive(false);
			m_bPushFlag = true;			
		}
	}
	
	#endregion

	#region 파괴
	/// <summary>
	/// 선택된 블럭 교환 처리
	/// </summary>
	/// <param name='elemental'>
	/// Elemental.
	/// </param>
	public void ChangeElemental(GameManager.Elemental elemental)
	{		
		// Only the type and sprite change; neighbour lists are refreshed only when something calls
		// CheckMyFamily again.
		m_Elemental = elemental;
		sp_Image.spriteName = "Block_"+m_Elemental;				
	}
	
	public void CrushEffect()
	{
		//피버블럭이면 효과음 변경하기
		if(sp_Image.spriteName == "Block_FEVER")
		{
			GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_35);
		}
		else
		{
			GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_7);
		}
		// Turning the collider off stops further touches on a block that is being destroyed.
		collider.enabled = false;
		sp_Ice.gameObject.SetActive(false);
		sp_Effect.gameObject.SetActive(false);
		sp_Line.gameObject.SetActive(false);
		sp_LineSpot.gameObject.SetActive(false);
		ef_CrushBlock.gameObject.SetActive(true);
		ef_CrushBlock.Reset();
		
		sp_CrushCircle.gameObject.SetActive(true);
		
		m_tsCircle.ResetToBeginning();
		m_tsCircle.enabled = true;
		
		m_taCircle.ResetToBeginning();
		m_taCircle.enabled = true;		
		
		// The fade is rewound only when it isn't already running, so repeated crush calls don't
		// restart it; its finish callback from Start handles deactivation.
		if(!m_ImageTweenC.enabled)
		{
			m_ImageTweenC.enabled = true;
			m_ImageTweenC.ResetToBeginning();
		}
	}		
	
	#endregion

	#region 주변블럭 체크
	/// <summary>
	/// 본인 찾기
	/// </summary>
	/// <returns>
	/// The my family.
	/// </returns>
	public Block_Base CheckMyFamily()
	{
		// Both lists are rebuilt from scratch each call.
		m_MyChainAround.Clear();
		m_MyFamilyAround.Clear();		
		//홀수행 이상열
		if (m_bEvenCheck)
		{
			//1번째 열
			if (m_iMyNum != 0)
			{
				// An even column looks at row-1 and at its own row in the side columns, with edge
				// checks on columns and rows.
				if (m_iParentNum != m_Control.BlockList.Length - 1)
				{
					CheckChain(m_Control.BlockList[m_iParentNum + 1][m_iMyNum - 1]);
				}
				
				if (m_iParentNum != 0)
				{
					CheckChain(m_Control.BlockList[m_iParentNum - 1][m_iMyNum - 1]);
				}
				
				CheckChain(m_Control.BlockList[m_iParentNum][m_iMyNum - 1]);
			}
			
			//끝 열
			if (m_iMyNum != m_Control.BlockList[m_iParentNum].Count - 1)
			{
				if (m_iParentNum != m_Control.BlockList.Length - 1)
				{
					CheckChain(m_Control.BlockList[m_iParentNum + 1][m_iMyNum]);
				}
				
				if (m_iParentNum != 0)
				{
					CheckChain(m_Control.BlockList[m_iParentNum - 1][m_iMyNum]);
				}
				
				CheckChain(m_Control.BlockList[m_iParentNum][m_iMyNum + 1]);
			}
						
		}
		
		//짝수행
		else
		{
			//열의 시작 한칸 위아래 좌우
			CheckChain(m_Control.BlockList[m_iParentNum + 1][m_iMyNum]);
			// An odd column reads both side columns at its own row and row+1, relying on those
			// columns and rows existing.
			CheckChain(m_Control.BlockList[m_iParentNum - 1][m_iMyNum]);
			
			CheckChain(m_Control.BlockList[m_iParentNum + 1][m_iMyNum + 1]);
			CheckChain(m_Control.BlockList[m_iParentNum - 1][m_iMyNum + 1]);
			
			if (m_iMyNum != 0)
			{
				CheckChain(m_Control.BlockList[m_iParentNum][m_iMyNum - 1]);
			}

			if (m_iMyNum != m_Control.BlockList[m_iParentNum].Count - 1)
			{
				CheckChain(m_Control.BlockList[m_iParentNum][m_iMyNum + 1]);
			}
			
		}
				
		// A block counts as a chain root only with at least two matching neighbours; with one it
		// returns null.
		if (m_MyChainAround.Count >= 2)
		{
			return this;
		}
		return null;
	}
	
	/// <summary>
	/// 체인 체크
	/// </summary>
	/// <param name='block'>
	/// Block.
	/// </param>
	private void CheckChain(Block_Base block)
	{
		// Every neighbour is recorded as family; only same-elemental blocks that are plain or
		// frozen become chain members.
		m_MyFamilyAround.Add(block);
		if (m_Elemental.Equals(block.m_Elemental))
		{
			//스페셜 상태가 아니거나
			//얼림 상태이면 추가
			if(!block.SpecialBlock
				|| block.SpecialBlockState == Special.FROZEN)
			{
				m_MyChainAround.Add(block);
			}
		}		
	}
	
	/// <summary>
	/// Recursive flood fill over m_MyChainAround, so CheckMyFamily must have been run on the blocks
	/// involved.
	/// </summary>
	public void CreateChainList(ref List<Block_Base> list)
	{

		// An empty list is seeded with the starting block itself.
		if (list.Count == 0)
		{
			list.Add(this);
		}
		
		// A block with exactly one matching neighbour is kept in the list but doesn't expand the
		// search further.
		if (m_MyChainAround.Count == 1)
		{
			return;
		}
		for (int i = 0; i < m_MyChainAround.Count; i++)
		{
			// The Contains check stops revisits, which lets the recursion end.
			if (!list.Contains(m_MyChainAround[i]))
			{
				list.Add(m_MyChainAround[i]);
				
				m_MyChainAround[i].CreateChainList(ref list);
			}
		}
		
	}
	
	
	#endregion

	#region 스페셜 발동 블럭 구현
	
	/// <summary>
	/// 스페셜 카운트
	/// </summary>
	public void EffectSpecialBlock()
	{
		//스페셜 이펙트 발동중
		m_bSpecialStart = true;
		// The combo count rises for every special, but FROZEN, FEVER and NONE run no effect of
		// their own.
		sp_LineSpot.gameObject.SetActive(false);
		
		//각 스페셜에 맞는 이펙트 발동 코루틴 돌리기
		GameDataManager.Instance.m_cPuzzleGameControl.AddComboCount();
		switch(m_SpeacialState)
		{
			case Special.SUMMON: StartCoroutine(StartSummonBlock());  break;
			case Special.PAINT:
				StartCoroutine(StartPaintBlock());
				break;
			case Special.MINE: SetMineBlock(true); break;
			case Special.HEAL: StartHealBlock(); break;
			case Special.GIFT: StartGiftBlock(); break;
		}
	}
	
	/// <summary>
	/// 뽑기 상자
	/// </summary>
	private void StartGiftBlock()
	{
		// Crushing starts first; the color tween callback leaves gift blocks active, so
		// CrushPlayOver, passed to the gift box UI, hides the block.
		Alive = false;
		m_Control.RebuildBlockLine();
		GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_33);
		GameDataManager.Instance.m_cInGameUIControl.ShowBlockGiftBox(CrushPlayOver);
	}
	
	private void CrushPlayOver()
	{
		//단순히 꺼지게 해야한다.
		
		if(gameObject != null)
		{
			gameObject.SetActive(false);
			m_bSpecialStart = false;
		}
	}
	
	/// <summary>
	/// 치유 상자
	/// </summary>
	private void StartHealBlock()
	{				
		// A pooled tween whose from and to are the same point, so it only times the heal effect;
		// positions are scaled by 640, as in the other effect tweens.
		TweenPosition tp = m_Control.ObjectContainer.FindUnusedHeal();
		tp.gameObject.SetActive(true);
		tp.transform.localPosition = transform.position*640;		
		tp.from = transform.position * 640;
		tp.to = transform.position * 640;		
		
		tp.ResetToBeginning();
		tp.enabled = true;
		
		Alive = false;
		m_Control.RebuildBlockLine();
		// Heals every ally by 50 using the percent heal type.
		GameDataManager.Instance.m_cDefenceControl.AllHeal(DefenceGameControl.BaseCamp.Ally, 50, DefenceGameControl.HealType.PECENT);
		GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_47);
		
		// The object is hidden here and not by the crush fade, because a heal block is still
		// marked special.
		tp.SetOnFinished(new EventDelegate(delegate(){
			tp.gameObject.SetActive(false);
			tp.transform.FindChild("sp_Light").GetComponent<UISpriteAnimation>().Reset();
			gameObject.SetActive(false);
			m_bSpecialStart = false;
			
		}));
	}
	
	/// <summary>
	/// 이펙트- 소환
	/// </summary>
	/// <returns>
	/// The summon block.
	/// </returns>
	private IEnumerator StartSummonBlock()
	{		
		TweenPosition tp = m_Control.ObjectContainer.FindUnusedSummon();
		tp.gameObject.SetActive(true);
		tp.from = transform.position * 640;
		// The summon effect flies to a point 100 units left of the fever target.
		tp.to = m_Control.FeverTarget.position * 640 + new Vector3(-100f,0f,0f);
		tp.ResetToBeginning();
		tp.enabled = true;
		
		Alive = false;
		m_Control.RebuildBlockLine();
		
		// The ally unit is created only after 0.7 seconds, as the flying effect arrives.
		yield return new WaitForSeconds(0.7f);

		GameDataManager.Instance.m_cDefenceControl.CreateUnit(DefenceGameControl.ExtendUnit.Slot0, DefenceGameControl.BaseCamp.Ally,"Ally");
		
		gameObject.SetActive(false);
		m_bSpecialStart = false;
		
	}
	
	
	/// <summary>
	/// 이펙트- 주변 블럭 속성 변경
	/// </summary>
	/// <returns>
	/// The paint block.
	/// </returns>
	private IEnumerator StartPaintBlock()
	{
		GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_32);
		SetPaintEffect();
		// Marks this block and its neighbours that aren't special for the paint animation.
		for(int i=0;i < m_MyFamilyAround.Count;i++)
		{
			if(!m_MyFamilyAround[i].SpecialBlock
				&& m_SpeacialState != Special.FROZEN)
			m_MyFamilyAround[i].SetPaintEffect();
		}
		
		// The wait matches the 0.3 second image scale delay set in SetPaintEffect.
		yield return new WaitForSeconds(0.3f);
		for(int i=0;i < m_MyFamilyAround.Count;i++)
		{
			if(!m_MyFamilyAround[i].SpecialBlock
				&& m_SpeacialState != Special.FROZEN)
			m_MyFamilyAround[i].ChangeElemental(m_MyFamilyAround[0].Elemental);
		}

		// The new elemental is taken from the first family neighbour, so the list must not be
		// empty; for example, a SPEAR first neighbour turns every plain neighbour and this block
		// into SPEAR.
		ChangeElemental(m_MyFamilyAround[0].Elemental);
		
		SpecialBlock = false;
		m_SpeacialState = Special.NONE;
		m_bSpecialStart = false;
		//여기서 주변까지 체크
		m_Control.CheckAllBlockFamily();
		ResetEffect();
	}
	
	public void SetPaintEffect()
	{
		m_gPaintEffect.SetActive(true);
		m_tsImage.delay = 0.3f;
		m_tsImage.ResetToBeginning();
		m_tsImage.enabled = true;
	}
	
	
	/// <summary>
	/// 이펙트- 폭발
	/// </summary>
	/// <param name='first'>
	/// First.
	/// </param>
	public void SetMineBlock(bool first = false)
	{
		GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_31);
		//폭발 리스트에 미존재 or 폭발에 의한 파괴예정 블럭
		if(!m_Control.MineBlockList.Contains(this))
		{
			//스페셜블럭 or 얼림 상태
			if(!SpecialBlock || m_SpeacialState == Special.FROZEN)
			{
				m_Control.MineBlockList.Add(this);
				Alive = false;
			}			
		}
		// The triggering mine is itself special, so it is added unconditionally and raises the
		// controller's mine flag.
		if(first)
		{
			//처음 폭탄일때는 무조건 true로 해주어야 한다
			m_Control.MineEffectFlag = true;
			m_Control.MineBlockList.Add(this);
			Alive = false;
			
		}
		
		// Spreading stops once the list grows past MineBlockAddCount; the controller's flag
		// ensures the final effect starts only once.
		if(m_Control.MineBlockList.Count > m_Control.MineBlockAddCount)
		{
			
			if(!m_Control.m_bMineEffecFlag)
			{
				m_Control.StartMineBlockEffect();
			}
		}
		else
		{			
			// Each step passes the blast on to two more blocks after a short delay.
			StartCoroutine(FindNextMine());
		}
		
	}
	
	
	/// <summary>
	/// 이펙트- 폭발블럭 4방위
	/// </summary>
	/// <returns>
	/// The next mine.
	/// </returns>
	private IEnumerator FindNextMine()
	{		
		yield return new WaitForSeconds(0.2f);		
		//블럭 폭발 효과 4군데
		for (int i = 0; i < 2; i++)
		{
			// Picks a random neighbour, then a random neighbour of that neighbour, so the blast
			// lands two steps away.
			int num1 = UnityEngine.Random.Range(0, m_MyFamilyAround.Count);
			Block_Base block_1 = m_MyFamilyAround[num1];
			
			int num2 = UnityEngine.Random.Range(0, m_MyFamilyAround[num1].m_MyFamilyAround.Count);
			Block_Base block_2 = m_MyFamilyAround[num1].m_MyFamilyAround[num2];
			
			//중복 확인
			if (CheckMineOverlap(block_2))
			{
				if (num2 == 0)
				{
					num2 += 1;
				}
				else
				{
					num2 -= 1;
				}
				
				block_2 = m_MyFamilyAround[num1].m_MyFamilyAround[num2];
				block_2.SetMineBlock();
			}
			else
			{
				block_2.SetMineBlock();
			}
		}		
	}
	
	/// <summary>
	/// 이펙트- 폭발 중복블럭 처리
	/// </summary>
	/// <returns>
	/// このリストに含ま.
	/// </returns>
	/// <param name='block'>
	/// If set to <c>true</c> block.
	/// </param>
	private bool CheckMineOverlap(Block_Base block)
	{		
		// Rejects direct neighbours, blocks already mined, special, inactive or dead blocks.
		if (m_MyFamilyAround.Contains(block) || 
			m_Control.MineBlockList.Contains(block) || 
			block.SpecialBlock ||
			!block.gameObject.activeSelf ||
			!block.Alive)
		{
			return true;
		}		

		return false;
	}
	
	/// <summary>
	/// 스페셜블럭 관리
	/// </summary>
	/// <param name='special'>
	/// Special.
	/// </param>
	public void SetSpecialBlock(Special special = Special.NONE) 
	{		
		// Records the grid position with TWGiftManager, then stops any freezing; the string form
		// stops FrozenCount because it was started by name.
		TWGiftManager.Instance.SetSpecialBlockNum(MyParentNum, MyNumber);
		StopCoroutine("FrozenCount");
		
		SpecialBlock = true;
		m_bPushFlag = true;
		
		//블럭 재활용시
		if (special == Special.NONE || special == Special.FEVER)
		{
			// The integer Range(1, 5) gives 1 to 4, so recycled or fever blocks become SUMMON,
			// PAINT, MINE or HEAL.
			int number = UnityEngine.Random.Range(1, 5);
			m_SpeacialState = (Special)number;
		}
		else
		{
			m_SpeacialState = special;
		}
		
		//멀티슬롯이 안열려있으면 페인트로 대체
		if(m_SpeacialState == Special.SUMMON)
		{
			// SUMMON falls back to PAINT when the multi slot is closed or holds unit id 0.
			if(!GameDataManager.Instance.UserInfo.bOpenMultislot ||
				GameDataManager.Instance.SlotInfoList.Find(delegate(gStruct.SlotInfo obj){
			           return  obj.sSlotType == "MULTI";}).iUnitID == 0)
			{
				m_SpeacialState = Special.PAINT;
			}			
		}
		
		//스페셜 블럭 중에서 특정 이펙트는 이미지만 뽑기로 표시
		if(m_SpeacialState == Special.HEAL || m_SpeacialState == Special.PAINT
			|| m_SpeacialState == Special.SUMMON || m_SpeacialState == Special.MINE)
		{
			// These four hide their real type behind the gift image; outside infinity mode, when
			// the last stage number is 3 or less, they all become MINE.
			sp_Image.spriteName = "Block_"+Special.GIFT;
			if(!GameDataManager.Instance.m_bInfinityStageState &&
				GameDataManager.Instance.m_iLastStageNumber <= 3)
			{
				m_SpeacialState = Special.MINE;
			}
		}
		else
		{
			// Other specials, such as GIFT or FROZEN, show their own sprite.
			sp_Image.spriteName = "Block_"+m_SpeacialState;
		}
		
		ResetEffect();
		
		// Clearing the chain list keeps the special out of chains until CheckMyFamily runs again.
		m_MyChainAround.Clear();
	}
	
	
	/// <summary>
	/// 스페셜블럭-얼림
	/// </summary>
	/// <param name='first'>
	/// First.
	/// </param>
	public void SetFrozenBlock(bool first = false)
	{
		// Only plain blocks outside the current touch chain can freeze.
		if(!SpecialBlock && m_bPushFlag && !m_Control.TouchChainList.Contains(this))
		{
			SpecialBlock = true;
			m_SpeacialState = Special.FROZEN;
			// Started by name so StopCoroutine("FrozenCount") in StopFrozen, SetSpecialBlock and
			// ChangeFeverBlock can cancel it.
			StartCoroutine("FrozenCount", first);
			
			if(first)
			{
				// The first block spreads to one ring of family neighbours; they are called with
				// first false, so the spreading stops there.
				for(int i=0;i<m_MyFamilyAround.Count;i++)
				{
					m_MyFamilyAround[i].SetFrozenBlock();
				}
			}
		}
	}
	
	private IEnumerator FrozenCount(bool first)
	{
		// Spread neighbours freeze 0.5 seconds after the first block.
		if(!first)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		m_iFrozenCount = 0;
		sp_Ice.gameObject.SetActive(true);
		// The ice lasts 10 seconds unless taps or StopFrozen break it first.
		yield return new WaitForSeconds(10f);
		SpecialBlock = false;
		m_SpeacialState = Special.NONE;
		sp_Ice.gameObject.SetActive(false);
		ef_IceCrush.Reset();
		ef_IceCrush.gameObject.SetActive(true);
		StartCoroutine("DisableIceEffect");
	}
	
	public void SetNotUsedBlock()
	{
		// FEVER state without the special flag; OnPress won't start a chain from such a block.
		SpecialBlock = false;
		m_SpeacialState = Special.FEVER;
	}
	
	
	#endregion

	#region 이펙트- 코스트 관련
	/// <summary>
	/// 코스트 이펙트
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	/// <param name='delay'>
	/// Delay.
	/// </param>
	/// <param name='cost'>
	/// Cost.
	/// </param>
	public void SetCostEffect(UnitInfoView info, int delay, int cost = 0)
	{
		// Takes a pooled tween and staggers it by 0.05 seconds per delay step; for example, a
		// delay of 4 starts it after 0.2 seconds.
		m_TargetCostEffect = info;
		
		TweenPosition tp = m_Control.ObjectContainer.FindUnusedCost();
		tp.gameObject.SetActive(true);
		
		tp.delay = delay * 0.05f;
		tp.from = transform.position * 640;
		tp.to = info.transform.position * 640;	
		
		tp.ResetToBeginning();
		tp.enabled = true;		
		
		// SetOnFinished replaces any callback left from the pooled tween's previous use. If the
		// fever flag is set, it is consumed and nothing is awarded; otherwise the stored cost goes
		// to m_LastElemental.
		tp.SetOnFinished(new EventDelegate(delegate(){
			tp.gameObject.SetActive(false);
			
			if(m_bFeverFlag)
			{
				m_bFeverFlag = false;
			}
			else{
				m_TargetCostEffect.StartGetCostEffect();
			
				if(m_iAddCost != 0)
				{
					GameDataManager.Instance.m_cGameManager.AddElementalValue(m_LastElemental, m_iAddCost);
					m_iAddCost = 0;
				}
				m_LastElemental = m_Elemental;
			}
		}));
		
		// Records the elemental at launch, so the award goes to the type the block had then, even
		// if the block changes before the tween ends.
		m_LastElemental = m_Elemental;

		tp.GetComponent<UISprite>().spriteName = "effect_"+m_Elemental;
		
		//증가될 비용 준비
		m_iAddCost = cost;
		
	}
	
	public void SetFeverCost()
	{
		TweenPosition tp = m_Control.ObjectContainer.FindUnusedCost();
		tp.gameObject.SetActive(true);

		tp.from = transform.position * 640;
		tp.to = m_Control.FeverTarget.position * 640;
		
		tp.ResetToBeginning();
		tp.enabled = true;
		
		//블럭의 속성 가져오기
		m_LastElemental = m_Elemental;
		tp.GetComponent<UISprite>().spriteName = "effect_"+m_Elemental;
		// The flag makes this tween's callback skip the cost award and just clear the flag.
		m_bFeverFlag = true;
		tp.SetOnFinished(new EventDelegate(delegate(){
			tp.gameObject.SetActive(false);
			
			if(m_bFeverFlag)
			{
				m_bFeverFlag = false;
			}
			else{
				m_TargetCostEffect.StartGetCostEffect();
			
				if(m_iAddCost != 0)
				{
					GameDataManager.Instance.m_cGameManager.AddElementalValue(m_LastElemental, m_iAddCost);
					m_iAddCost = 0;
				}
				m_LastElemental = m_Elemental;
			}
		}));
		
		
		
	}
	
	
	public void SetFeverBlock()
	{
		StartCoroutine(ChangeFeverBlock());
	}
	
	private IEnumerator ChangeFeverBlock()
	{
		// Cancels freezing, then spins the block for 0.75 seconds, swaps in the fever sprite, and
		// spins 0.25 seconds more.
		StopCoroutine("FrozenCount");
		m_bChangeFever = true;
		SpecialBlock = false;
		m_SpeacialState = Special.FEVER;
		sp_Ice.gameObject.SetActive(false);
		m_BlockSpin.enabled = true;
		yield return new WaitForSeconds(0.75f);
		sp_Image.spriteName = "Block_"+Special.FEVER;
		yield return new WaitForSeconds(0.25f);
		
		m_BlockSpin.enabled = false;
		transform.localEulerAngles = Vector3.zero;
		// Once straightened, the block joins the current touch chain directly.
		m_Control.TouchChainList.Add(this);
		m_bChangeFever = false;
	}
	
	public void StopFrozen(bool allstop = false)
	{
		StopCoroutine("FrozenCount");
		SpecialBlock = false;
		m_SpeacialState = Special.NONE;		
		sp_Ice.gameObject.SetActive(false);
		ef_IceCrush.Reset();
		ef_IceCrush.gameObject.SetActive(true);		
		// With allstop true the shatter animation stays visible, because DisableIceEffect isn't
		// started.
		if(!allstop)
		StartCoroutine("DisableIceEffect");
	}
	
	private IEnumerator DisableIceEffect()
	{
		// Hides the shatter animation 0.3 seconds after it starts.
		yield return new WaitForSeconds(0.3f);
		ef_IceCrush.gameObject.SetActive(false);
	}
	
	#endregion
	
	#region 이펙트- 점수

	/// <summary>
	/// 점수 표시 및 효과 표시
	/// </summary>
	/// <param name='count'>
	/// Count.
	/// </param>
	public void SetScore(int count, bool fever = true)
	{
		// Three blocks score 100 and each extra block adds 50; for example, 7 blocks give 300, and
		// the label size (7-3)/4 uses integer division, giving 1.
		int score = 100 + (count - 3) * 50;
		//피버라면 게이지증가
		if(fever)
		{
			// Fever scoring also adds 150 to the fever gauge.
			GameDataManager.Instance.m_cGameManager.AddFeverGage(150);
		}
		
		GameDataManager.Instance.m_cGameManager.AddScore(score);
	
		GameDataManager.Instance.m_cEffectControl.SetFloatLabelEffect(transform.position ,score.ToString(), (count - 3)/4);
	}

	#endregion
	
	#region 이펙트- 이펙트투사체
	
	public void ActiveBow(bool check)
	{
		sp_BowImage.gameObject.SetActive(check);
		
		if(check)
		{
			// Moving the bolt sprite under the throw area lets it travel apart from the block;
			// turning it off puts it back and recentres it.
			sp_BowImage.transform.parent = m_Control.ThrowArea;
		}
		else
		{
			sp_BowImage.transform.parent = transform;
			sp_BowImage.transform.localPosition = Vector3.zero;
		}
	}
	
	#endregion
	
	/// <summary>
	/// Any other elemental maps to white.
	/// </summary>
	public static Color GetColor(GameManager.Elemental elemental)
	{
		switch(elemental)
		{
			case GameManager.Elemental.SWORD: return Color.green;
			case GameManager.Elemental.FIST: return Color.red;
			case GameManager.Elemental.SPEAR: return Color.yellow;
			case GameManager.Elemental.ARROW: return Color.blue;
			case GameManager.Elemental.MAGIC: return Color.magenta;
			default: return Color.white;
		}
	}
	
}

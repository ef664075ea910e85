/*
 * Shows one horizontal row of shop item cells for cash, gold or heart products, chosen by the
 * ListState given to Init. Init can run before Unity's Start, so Start is guarded by m_bInit and
 * called from Init when needed. Each cell is a copy of the m_pf_Grid_ShopItem prefab placed under
 * the scroll view, and SetFirstBilling later walks those children to update them.
 */
using UnityEngine;
using System.Collections.Generic;


// 상점 리스트 추가기획에 따른 구현
// 상급 : 캐쉬, 중급 : 골드, 하급 : 하트    순서


public class Form_ShopListView : Form_Base
{
	public GameObject m_pf_Grid_ShopItem;

	private MIButton bt_Close;			// 닫기 버튼

	private Transform m_tScrollView;	// 스크롤뷰

	private Form_Shop m_ShopForm;

	private UILabel lb_Title;

	// 1회만 초기화 해주기(어떻게 누르냐에 따라 두번 불려지기 때문에)
	private bool m_bInit = false;

	public enum ListState
	{
		CASH,
		GOLD,
		HEART
	}

	private ListState m_ListState;

	public Form_ShopListView()
	{
	}

	// 시작 !!!
	public void Start()
	{
		// Start can be reached twice, once from Init and once from Unity; the flag turns the
		// second call into a no-op, so the close handler is not subscribed twice and the show
		// animation does not replay.
		if( m_bInit == false )
		{
			m_bInit = true;
			this.StartShowAnimation(false, 0.6f, 0.0f);
			
			lb_Title = this.GetLabel("lb_Title");

			m_tScrollView = GetGameObject("ScrollView").transform;
			
			SetSubPanelDepth(m_tScrollView.gameObject, 1);

			//	버튼 가져오기
			this.bt_Close = this.GetButton("bt_Close");
			bt_Close.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(this.CloseButtonClicked);
		}
	}

	// 최초 결제 세팅
	public void SetFirstBilling()
	{
		// Every child of the scroll view is expected to carry a Grid_ShopItem; a child without one
		// would throw here.
		for(int i = 0 ; i < m_tScrollView.childCount ; ++i)
		{
			Grid_ShopItem grid = m_tScrollView.GetChild(i).GetComponent<Grid_ShopItem>();
			grid.SetFirstBilling();
		}
	}

	public void Init( ListState listState, Form_Shop shopForm)
	{
		if(m_bInit == false) 
		{
			Start ();
		}

		this.m_ShopForm = shopForm;
		m_ListState = listState;

		// These empty lists are replaced by the source lists in the CASH and GOLD cases. HEART
		// uses neither and passes this form to the SDK control instead.
		List<gStruct.ItemInfo> itemList = new List<gStruct.ItemInfo>();
		List<gStruct.CashProductInfo> cashList = new List<gStruct.CashProductInfo>();

		switch( m_ListState )
		{
			case ListState.CASH:
				cashList = GameDataManager.Instance.m_SDKControl.FormShopList();
				// heart is false here, while the mixed CreateGrid passes true for its cash
				// entries.
				CreateCashGrid(ref cashList, false);
				lb_Title.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_ShopListView1");
				break;
			case ListState.GOLD:
				itemList = GameDataManager.Instance.GoldItemInfoList;
				CreateGrid ( ref itemList );
				lb_Title.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_ShopListView2");
				break;
			case ListState.HEART:
				GameDataManager.Instance.m_SDKControl.FormShopHeartList(this);
				lb_Title.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_ShopListView3");
				break;
		}
	}

	public void CreateCashGrid(ref List<gStruct.CashProductInfo> list, bool heart)
	{
		for (int i = 0; i < list.Count; i++)
		{
			Transform child = (Instantiate(m_pf_Grid_ShopItem) as GameObject).transform;
			child.parent = m_tScrollView;
			// Cells sit 290 units apart starting at x -215, so index 0 is at -215, 1 at 75 and 2
			// at 365, all at y -15.
			child.localPosition = new Vector3( -215 + i*290, -15, 0);
			child.localScale = Vector3.one;
			child.GetComponent<Grid_ShopItem> ().Init(list[i], heart);
		}		
	}

	// 아이템 그리드 만들기
	public void CreateGrid( ref List<gStruct.ItemInfo> list )
	{
		for (int i = 0; i < list.Count; i++)
		{
			Transform child = (Instantiate(m_pf_Grid_ShopItem) as GameObject).transform;
			child.parent = m_tScrollView;
			child.localPosition = new Vector3( -215 + i*290, -15, 0);
			child.localScale = Vector3.one;
			child.GetComponent<Grid_ShopItem> ().Init(list[i]);
		}
	}

	// 아이템 캐쉬 셋팅
	public void CreateGrid( ref List<gStruct.ItemInfo> itemList , ref List<gStruct.CashProductInfo> cashList)
	{
		// nChildCount keeps counting across both loops, so cash cells continue the row after the
		// item cells. For example, two items and one cash product land at -215, 75 and 365.
		int nChildCount = 0;
		for (int i = 0; i < itemList.Count; i++)
		{
			Transform child = (Instantiate(m_pf_Grid_ShopItem) as GameObject).transform;
			child.parent = m_tScrollView;
			child.localPosition = new Vector3( -215 + nChildCount*290, -15, 0);
			child.localScale = Vector3.one;
			child.GetComponent<Grid_ShopItem> ().Init(itemList[i]);
			++nChildCount;
		}
		
		for (int i = 0; i < cashList.Count; i++)
		{
			Transform child = (Instantiate(m_pf_Grid_ShopItem) as GameObject).transform;
			child.parent = m_tScrollView;
			child.localPosition = new Vector3( -215 + nChildCount*290, -15, 0);
			child.localScale = Vector3.one;
			child.GetComponent<Grid_ShopItem> ().Init(cashList[i], true);
			++nChildCount;
		}
	}

	// 상태값 게터
	public ListState GetListState
	{
		get { return m_ListState; }
	}

}

using UnityEngine;
using PritaDor;

public class Form_MessageBox : Form_Base
{
	private MIButton bt_OK;
	private MIButton bt_Check;
	private MIButton bt_Cancel;
	private MIButton bt_Buy;
	private MIButton bt_Close;

	private UILabel lb_Message;
	private UILabel lb_Title;
	private UILabel lb_Price;

	private UISprite sp_MoneyType;

	private GameObject m_gPrice;
	private GameObject m_gQuestTitle;

	private bool m_bInit = false;
	private bool m_bCancelMode = false;

	public MIButton Button_OK
	{
		// Button_OK returns whichever confirm button is visible in the current mode, so callers
		// must read it after InitMessgebox has set m_bCancelMode.
		get { return m_bCancelMode ? bt_OK : bt_Check; }
	}

	public MIButton Button_Cancel
	{
		get { return bt_Cancel; }
	}

	public MIButton Button_Buy
	{
		get { return bt_Buy; }
	}

	public MIButton Button_Close
	{
		get { return this.bt_Close; }
	}
	
	// 메시지 박스 초기화
	// title: 팝업창 제목, message: 팝업창 메시지, bCancelMode: 확인+취소 버튼 보이게 할지
	// price: 팝업창에 뜰 아이템 가격, moneyType: 돈 종류(골드인지 캐쉬인지) ("gold", "cash" 두 가지 경우만 있기 때문에 String으로 받음)
	// bool questMode는 미션에 넣을때
	public void InitMessgebox(string title, string message, bool cancelMode, int price, string moneyType, bool questMode)
	{
		// Start함수보다 InitMessage 함수가 먼저 실행될 때가 있음(Start함수 실행 전일 경우 예외 발생)
		// 그때는 Start함수를 강제로 실행시켜주기 위한 if문
		if(!m_bInit)
		{
			Start();
		}

		this.StartShowAnimation();

		lb_Title.text = title;
		lb_Message.text = message;
		m_bCancelMode = cancelMode;				// 확인+취소 버튼 보이게 할지를 멤버 변수에 저장

		m_gQuestTitle.SetActive(questMode);
		lb_Title.gameObject.SetActive(!questMode);

		// 팝업창에 여러 조건을 줌
		m_gPrice.SetActive(false);
		// A price of 0 hides the price row. The "#,##" format would otherwise print an empty
		// price.
		if(price != 0)							// 팝업창에 뜰 아이템 가격이 0이 아니라면 (보여져야 하면)
		{
			lb_Price.text = price.ToString("#,##");	// 팝업창에 뜰 아이템 가격을 돈 모양 붙여서 출력
			// Money types other than GOLD and CASH, matched without regard to case, keep the
			// previous sprite.
			switch(moneyType.ToUpper())
			{
			case "GOLD":						// 팝업창에 뜰 아이템 가격의 화폐 종류가 Gold라면
				sp_MoneyType.spriteName = "lobby_gold";	// 골드 화폐 이미지
				break;

			case "CASH":						// 팝업창에 뜰 아이템 가격의 화폐 종류가 Cash라면
				sp_MoneyType.spriteName = "lobby_diamond";	// 다이아 화폐 이미지
				break;
			}

			m_gPrice.SetActive(true);			// 팝업창에 뜰 아이템 가격 보이게 함
			// The message text moves up to make room for the price row.
			lb_Message.transform.localPosition = new Vector3(0, 40, 0);
		}
		else
		{
			lb_Message.transform.localPosition = new Vector3(0, 20, 0);
		}

		bt_Check.gameObject.SetActive(!m_bCancelMode);
		bt_OK.gameObject.SetActive(m_bCancelMode);
		bt_Cancel.gameObject.SetActive(m_bCancelMode);
		bt_Buy.gameObject.SetActive(false);
		bt_Close.gameObject.SetActive(false);

		// Every button gets FormCloseEvent, and any button closes the popup. Handlers added later
		// by callers run alongside it.
		bt_OK.ButtonClicked += FormCloseEvent;
		bt_Check.ButtonClicked += FormCloseEvent;
		bt_Cancel.ButtonClicked += FormCloseEvent;
		bt_Buy.ButtonClicked += FormCloseEvent;
		bt_Close.ButtonClicked += FormCloseEvent;
	}

	public void Start()
	{
		if(!m_bInit)
		{
			this.StartShowAnimation();

			m_bInit = true;

			this.bt_OK = this.GetButton("bt_OK");
			this.bt_Check = this.GetButton("bt_Check");
			this.bt_Cancel = this.GetButton("bt_Cancel");
			this.lb_Message = this.GetLabel("lb_Message");
			this.lb_Title = this.GetLabel("lb_Title");
			this.bt_Buy = this.GetButton("bt_Buy");
			this.bt_Close = this.GetButton("bt_Close");
			this.lb_Price = this.GetLabel("Price/lb_Price");
			this.sp_MoneyType = this.GetSprite("Price/sp_MoneyType");
			this.m_gPrice = this.GetGameObject("Price");
			this.m_gQuestTitle = this.GetGameObject("QuestTitle");

			this.bt_Check.Label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
			this.bt_OK.Label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
			this.bt_Cancel.Label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonCancel");
			this.GetLabel("bt_Buy/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Character1");
		}
	}

	private void FormCloseEvent(ButtonClickEventArgs arg, object obj)
	{
		this.gameObject.SetActive(false);
		arg.Button.ClickFinish();
		// Handlers are cleared on every close. Without this, handlers from an earlier use of the
		// reused popup would pile up and fire again.
		this.AllButtonEventClear();
	}

	public void AllButtonEventClear()
	{
		bt_OK.ButtonEventClear();
		bt_Check.ButtonEventClear();
		bt_Cancel.ButtonEventClear();
		bt_Buy.ButtonEventClear();
		bt_Close.ButtonEventClear();
	}

	/// <summary>
	/// SetBuyButtons must be called after InitMessgebox, which hides bt_Buy and bt_Close.
	/// </summary>
	public void SetBuyButtons()
	{
		bt_OK.gameObject.SetActive(false);
		bt_Check.gameObject.SetActive(false);
		bt_Cancel.gameObject.SetActive(false);
		bt_Buy.gameObject.SetActive(true);
		bt_Close.gameObject.SetActive(true);
	}
}

/*
 * Builds the VIP screen. Start fills the localized labels, wires the buttons, sets the point bar
 * and then lays out the VIP level list. The children of VIPItemList are captured once into
 * VipItemList. VIPListInit moves the first N of them under the scroll view and puts the rest back
 * under VIPItemList, so the scroll view's child count also tells which level is shown. The left
 * and right arrows read that count back. The point-purchase panel is a child object that two
 * buttons switch on and off.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDor;

public class Form_VIP : Form_Base 
{
	public UISlider slider;
	public GameObject scrollView;
	public GameObject PointBuyForm;

	/// <summary>
	/// Every item that can appear in the list, in hierarchy order. It is filled once in
	/// VipItemListInit, before any item is moved.
	/// </summary>
	private List<GameObject> VipItemList = new List<GameObject>();

	void Start()
	{
		// Must run before VIPListInit, which indexes VipItemList. VIPListInit also overwrites the
		// lb_vipInfo text that LabelInit sets.
		VipItemListInit();
		LabelInit();
		ButtonInit();
		SetSliderValue(40, 200);
		VIPListInit(6);
	}

	private void VipItemListInit()
	{
		// Reads the children while all of them are still under VIPItemList. Later reparenting
		// moves some out, so collecting them afterwards would miss items.
		Transform VipItemsParents = transform.FindChild("VIPItemList");
		for(int i=0; i<VipItemsParents.childCount; i++)
		{
			VipItemList.Add(VipItemsParents.GetChild(i).gameObject);
		}
	}

	private void LabelInit()
	{
		LanguageManager LabelText = GameDataManager.Instance.m_LanguageControl;

		GetLabel("Label/titleVIPsub").text = LabelText.XMLGetText("Form_VIP1");
		GetLabel("Label/lb_guswoemdrmq").text = LabelText.XMLGetText("Form_VIP2");
		GetLabel("Label/lb_dailyDesc").text = LabelText.XMLGetText("Form_VIP3");
		GetLabel("Label/lb_nextdailyDesc").text = LabelText.XMLGetText("Form_VIP4");

		string MyDaily = LabelText.XMLGetText("Form_VIP5").Replace("@@", "몇일인지 디비에서 가져와야함");
		GetLabel("Label/lb_daily").text = MyDaily;

		string MyNextDaily = LabelText.XMLGetText("Form_VIP6").Replace("@@", "몇점인지 디비에서 가져와야함");
		GetLabel("Label/lb_nextdaily").text = MyNextDaily;

		GetLabel("Button/bt_PointBuy/Label").text = LabelText.XMLGetText("Form_VIP7");

		string vipInfoText = LabelText.XMLGetText("Form_VIP8").Replace("@@", "몇등급인지 확인");
		GetLabel("BG/scrollviewTop/lb_vipInfo").text = vipInfoText;

		GetLabel("VIPPointBuyForm/Label/lb_PointDesc0").text = LabelText.XMLGetText("Form_VIP9");
		GetLabel("VIPPointBuyForm/Label/lb_PointDesc1").text = LabelText.XMLGetText("Form_VIP9");
		GetLabel("VIPPointBuyForm/Label/lb_PointDesc2").text = LabelText.XMLGetText("Form_VIP9");
		GetLabel("VIPPointBuyForm/Label/lb_PointDesc3").text = LabelText.XMLGetText("Form_VIP9");

		string myPlusPoint1 = LabelText.XMLGetText("Form_VIP10").Replace("@@", "첫번째 포인트 구매 점수");
		GetLabel("VIPPointBuyForm/Button/btn_PointBuy0/Label").text = "첫번째 포인트 구매 점수";
		GetLabel("VIPPointBuyForm/Label/lb_PointPlus0").text = myPlusPoint1;

		string myPlusPoint2 = LabelText.XMLGetText("Form_VIP10").Replace("@@", "두번째 포인트 구매 점수");
		GetLabel("VIPPointBuyForm/Button/btn_PointBuy1/Label").text = "두번째 포인트 구매 점수";
		GetLabel("VIPPointBuyForm/Label/lb_PointPlus1").text = myPlusPoint2;

		string myPlusPoint3 = LabelText.XMLGetText("Form_VIP10").Replace("@@", "세번째 포인트 구매 점수");
		GetLabel("VIPPointBuyForm/Button/btn_PointBuy2/Label").text = "세번째 포인트 구매 점수";
		GetLabel("VIPPointBuyForm/Label/lb_PointPlus2").text = myPlusPoint3;

		string myPlusPoint4 = LabelText.XMLGetText("Form_VIP10").Replace("@@", "네번째 포인트 구매 점수");
		GetLabel("VIPPointBuyForm/Button/btn_PointBuy3/Label").text = "네번째 포인트 구매 점수";
		GetLabel("VIPPointBuyForm/Label/lb_PointPlus3").text = myPlusPoint4;

		GetLabel("VIPPointBuyForm/Label/lb_Title").text = LabelText.XMLGetText("Form_VIP11");
	}

	/// <summary>
	/// Each button is found by path, so a renamed object makes GetComponent fail on the null
	/// FindChild result. The four purchase buttons share one handler, which tells them apart by
	/// name.
	/// </summary>
	private void ButtonInit()
	{
		transform.FindChild("BG/scrollviewTop/bt_Left").GetComponent<MIButton>().ButtonClicked += bt_Left_ButtonClicked;
		transform.FindChild("BG/scrollviewTop/bt_Right").GetComponent<MIButton>().ButtonClicked += bt_Right_ButtonClicked;
		transform.FindChild("Button/bt_Close").GetComponent<MIButton>().ButtonClicked += bt_Close_ButtonClicked;
		transform.FindChild("Button/bt_Help").GetComponent<MIButton>().ButtonClicked += bt_Help_ButtonClicked;
		transform.FindChild("Button/bt_PointBuy").GetComponent<MIButton>().ButtonClicked += bt_PointBuy_ButtonClicked;

		transform.FindChild("VIPPointBuyForm/Button/btn_PointBuy0").GetComponent<MIButton>().ButtonClicked += bt_PointBuyButtonClicked;
		transform.FindChild("VIPPointBuyForm/Button/btn_PointBuy1").GetComponent<MIButton>().ButtonClicked += bt_PointBuyButtonClicked;
		transform.FindChild("VIPPointBuyForm/Button/btn_PointBuy2").GetComponent<MIButton>().ButtonClicked += bt_PointBuyButtonClicked;
		transform.FindChild("VIPPointBuyForm/Button/btn_PointBuy3").GetComponent<MIButton>().ButtonClicked += bt_PointBuyButtonClicked;

		transform.FindChild("VIPPointBuyForm/Button/btn_Close").GetComponent<MIButton>().ButtonClicked += bt_PointBuyFormClose_ButtonClicked;
	}

	/// <summary>
	/// Shows currentVIPLevel items: item i goes under the scroll view at y = 51 - 60i, giving 51,
	/// -9, -69 and so on. Every later item is hidden and returned to VIPItemList at the origin.
	/// currentVIPLevel must not exceed VipItemList.Count, or the first loop indexes past the list;
	/// zero or less shows none.
	/// </summary>
	private void VIPListInit(int currentVIPLevel)
	{
		GetLabel("Label/lb_guswoemdrmqvytl").text = "VIP " + currentVIPLevel.ToString();

		string myNowVIPText = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_VIP8").Replace("@@", currentVIPLevel.ToString());
		GetLabel("BG/scrollviewTop/lb_vipInfo").text = myNowVIPText;


		int ScrollViewItemsCount = 0;
		for(int i=0; i<currentVIPLevel; i++)
		{
			VipItemList[i].gameObject.SetActive(true);

			Transform VipItemTF = VipItemList[i].transform;
			VipItemTF.parent = scrollView.transform;
			VipItemTF.localPosition = new Vector3(0, 51 - i * 60, 0);
			VipItemTF.FindChild("Label").GetComponent<UILabel>().text = "i ::" + i;
			ScrollViewItemsCount++;
		}

		Transform ParentsTF = transform.FindChild("VIPItemList");
		// Starts where the first loop stopped, so each item is either shown in the scroll view or
		// parked, never both.
		for (int i=ScrollViewItemsCount; i<VipItemList.Count; i++)
		{
			VipItemList[i].gameObject.SetActive(false);

			Transform VipItemTF = VipItemList[i].transform;
			VipItemTF.parent = ParentsTF;
			VipItemTF.localPosition = new Vector3(0, 0, 0);
		}

		//처음에 스크롤 뷰 아이템 로드시 드래그 적용 테스트
		if(scrollView.transform.childCount > 7)
		{
			// Dragging is enabled only when the scroll view holds more than seven children, and
			// ResetPosition then returns the view to its start after the relayout.
			scrollView.GetComponent<UIScrollView>().enabled = true;
			scrollView.GetComponent<UIScrollView>().ResetPosition();
		}
		else
		{
			scrollView.GetComponent<UIScrollView>().enabled = false;
		}
	}

	/// <summary>
	/// Shows one level fewer, taking the current level from the scroll view's child count; at zero
	/// this passes -1, which shows nothing.
	/// </summary>
	void bt_Left_ButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		VIPListInit(scrollView.transform.childCount-1);
		e.Button.ClickFinish();
	}

	/// <summary>
	/// Shows one level more, capped at VipItemList.Count so that VIPListInit never indexes past the
	/// list.
	/// </summary>
	void bt_Right_ButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		VIPListInit(Mathf.Min(scrollView.transform.childCount+1, VipItemList.Count));
		e.Button.ClickFinish();		
	}

	void bt_Close_ButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		e.Button.ClickFinish();
		Close();		
	}

	void bt_Help_ButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		e.Button.ClickFinish();		
	}

	void bt_PointBuy_ButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		PointBuyForm.SetActive(true);
		e.Button.ClickFinish();		
	}

	void bt_PointBuyFormClose_ButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		PointBuyForm.SetActive(false);
		e.Button.ClickFinish();		
	}
	
	/// <summary>
	/// Takes the index from the button name: for btn_PointBuy2, the character at index 12 is "2". A
	/// name shorter than 13 characters, or one without a digit there, makes Substring or int.Parse
	/// throw.
	/// </summary>
	void bt_PointBuyButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		string Button = e.Button.name;
		string Index = Button.Substring(12, 1);

		switch(int.Parse(Index))
		{
			case 0:
				break;
			case 1:
				break;
			case 2:
				break;
			case 3:
				break;
			default:
				break;
		}
		e.Button.ClickFinish();		
	}

	/// <summary>
	/// Both ints are cast to float before dividing, because integer division would give 0 for
	/// 40/200 instead of 0.2.
	/// </summary>
	private void SetSliderValue(int value, int maxValue)
	{
		SetMyPointValue(value, maxValue);
		float cValue = (float)value / (float)maxValue;
		slider.value = cValue;
	}

	/// <summary>
	/// Fills the Form_VIP7 template by replacing @@ with the current value and ## with the maximum,
	/// then writes the result to the purchase form's lb_myPoint.
	/// </summary>
	private void SetMyPointValue(int value, int maxValue)
	{
		LanguageManager LabelText = GameDataManager.Instance.m_LanguageControl;
		string myPointValue = LabelText.XMLGetText("Form_VIP7").Replace("@@", value.ToString());
		string myPointValueTotal = myPointValue.Replace("##", maxValue.ToString());

		GetLabel("VIPPointBuyForm/Label/lb_myPoint").text = myPointValueTotal;
	}
}

/*
 * Shows one soul item from the inventory with its name, count and sprite. It wires an info button
 * that opens the soul item info form and an equip button that restyles itself. SetInfo must run
 * before any click, since both handlers read m_ItemInfo and lb_Equip, which are set there.
 */
using UnityEngine;
using PritaDor;


public class Grid_SoulItem : MonoBehaviour 
{
	public UILabel lb_ItemName;
	public UILabel lb_Count;
	private UILabel lb_Equip;

	public UISprite sp_SouldItem;

	public MIButton bt_ItemInfo;

	public MIButton bt_Equip;

	gStruct.InventoryInfo m_ItemInfo;


	
	public void SetInfo(gStruct.InventoryInfo info)
	{
		m_ItemInfo = info;

		ReplaceLabel();

		lb_ItemName.text = info.sItemName;

		lb_Count.text = string.Format("x{0}", info.iCount);

		sp_SouldItem.spriteName = info.sItemCode;


		// The handlers are added with +=, so each SetInfo call on the same row adds one more
		// subscription per button.
		SetButtons();
	}

	void ReplaceLabel()
	{
		
		var trans = bt_Equip.transform;
		lb_Equip = trans.FindChild("Label_Equip").GetComponent<UILabel> ();

		if(lb_Equip!=null)
		{
			lb_Equip.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("");
		}

	}

	void SetButtons()
	{
		bt_ItemInfo.ButtonClicked += OnItemInfoButtonClicked;

		bt_Equip.ButtonClicked += OnEquipButtonClicked;
	}

	private void OnEquipButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		// This always passes false, so the equip button takes the brown sprite.
		EquipItem(false);
		e.Button.ClickFinish();
	}

	void EquipItem(bool isEquip)
	{
		// Nothing changes when Label_Equip was not found.
		if(lb_Equip != null)
		{
			if(isEquip)
			{
				lb_Equip.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("");
				UIButton button = bt_Equip.GetComponent<UIButton>();

				if(button!=null)
				{
					button.normalSprite = "btn_yellow_m";
				}

			}
			else
			{
				lb_Equip.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("");
				UIButton button = bt_Equip.GetComponent<UIButton>();
				
				if(button!=null)
				{
					button.normalSprite = "btn_brown_m";
				}
				
			}
		}

	}

	private void OnItemInfoButtonClicked(ButtonClickEventArgs e, object addArg)
	{
		Form_SoulItemInfo form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.SoulItemInfo, false, true) as Form_SoulItemInfo;

		// OpenForm's result is cast with as, so a form of another type comes back null and is
		// skipped.
		if(form!= null)
			form.SetInfo(m_ItemInfo);

		e.Button.ClickFinish();
	}
	
	
}

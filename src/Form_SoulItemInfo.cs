/*
 * Shows one soul item's image, name and description in a popup. SetInfo reconnects the labels,
 * sprite and OK button on each call. It writes the item only when all four display components were
 * found, and the OK button closes the form.
 */
using UnityEngine;

public class Form_SoulItemInfo : Form_Base
{
    private UILabel lb_ItemName;
    private UILabel lb_ItemValue;
    private UILabel lb_Description;
    private UISprite sp_ItemImage;

    private MIButton bt_Ok;



    public Form_SoulItemInfo()
	{
	}


    public void SetInfo(gStruct.InventoryInfo info)
    {
        Init();

        // Skips filling when any of the four display components was not found.
        if (CheckComponent())
        {
            SetItemImage(info);
            SetItemInfo(info);
        }

    }


    private void Init()
    {
        ConnectComponent();
        SetButton();
    }


    private bool CheckComponent()
    {
        return (lb_ItemName != null) && (lb_ItemValue != null) && (lb_Description != null) && (sp_ItemImage != null);
    }


    private void ConnectComponent()
    {
        lb_ItemName     = GetLabel("SoulItem/Info/Label_ItemName");
        lb_ItemValue    = GetLabel("SoulItem/Info/Label_ItemValue");
        lb_Description  = GetLabel("SoulItem/Description/Label_Description");
        sp_ItemImage    = GetSprite("SoulItem/Image/Sprite_Image");
    }


    private void ReplaceLabel()
    {
        UILabel stringTitle = GetLabel("Title/Label_Title");
        if (stringTitle != null)
        {
            stringTitle.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("");
        }

        UILabel stringOk = GetLabel("EventButtons/bt_Ok/Label_Ok");
        if (stringOk != null)
        {
            stringOk.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("");
        }
    }


    private void SetButton()
    {
        bt_Ok = GetButton("EventButtons/bt_Ok");
        if (bt_Ok != null)
        {
            bt_Ok.ButtonClicked += CloseButtonClicked;
        }
    }


    private void SetItemImage(gStruct.InventoryInfo info)
    {
        // The sprite is chosen by the item's code string.
        sp_ItemImage.spriteName = info.sItemCode;
    }


    private void SetItemInfo(gStruct.InventoryInfo info)
    {
        lb_Description.text = info.sDescription;
        lb_ItemName.text = info.sItemName;
    }
}

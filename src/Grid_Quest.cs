/*
 * Fills one quest row from a QuestState. Start looks up the labels, the item sprite and the clear
 * mark once, and Init copies the quest data into them. Init calls Start itself when it runs first,
 * so a row can be filled before Unity calls Start. The quest type picks a localized caption, the
 * reward type picks an icon and count text, and Progress toggles the clear mark.
 */
using UnityEngine;

public class Grid_Quest : Form_Base 
{
	private UILabel	lb_Title;

	private UILabel	lb_Info;

	private UILabel	lb_Progress;

	private UILabel	lb_Count;

	private UILabel	lb_Type;

	private UISprite sp_Item;

	private GameObject	m_gClearMark;

	private bool m_bInit;

	public void Start()
	{
		if(!m_bInit)
		{
			// The show tween runs only on first setup, because the m_bInit guard makes any later
			// Start call do nothing.
			StartShowAnimation(false,0.6f,0.0f,UITweener.Method.BounceIn);

			GetLabel("Right/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Quest3");
			lb_Title = GetLabel("lb_Title");
			lb_Info = GetLabel("lb_Info");
			lb_Count = GetLabel("Right/lb_Count");
			lb_Progress = GetLabel("lb_Progress");
			lb_Type = GetLabel("Left/lb_Type");
			sp_Item = GetSprite("Right/sp_Item");
			m_gClearMark = GetGameObject("ClearMark");
			m_bInit = true;
		}

	}

	public void Init(gStruct.QuestState info)
	{
		if(!m_bInit)
			Start();

		lb_Title.text = info.sQuestName;

		lb_Info.text = info.iMaxValue > 1?info.sQuestDescription:info.sQuestDescription;

		lb_Progress.text = info.ProgressValue + "/" + info.iMaxValue;

		switch(info.sQuestType)
		{
		case "DAILY":
			lb_Type.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Quest2");
			break;
		case "WEEKLY":
			lb_Type.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Quest4");
			break;
		case "CONTINUE":
			lb_Type.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Quest5");
			break;
		}

		// Zero is handled separately because the "#,##" format prints nothing for 0, while 1500
		// prints "1,500". For GOLD, HEART and CASH rewards, and for ITEM rewards containing a
		// comma, the reward switch below replaces this text.
		lb_Count.text = ((info.ProgressValue == 0)?"0":info.ProgressValue.ToString("#,##")) + "/" + ((info.iMaxValue == 0)?"0":info.iMaxValue.ToString("#,##"));

		switch(info.sRewardType)
		{
		case "GOLD":
			sp_Item.spriteName = "shop_gold_64";
			lb_Count.text = "x"+info.sRewardCount;
			break;
		case "HEART":
			sp_Item.spriteName = "shop_meat_64";
			lb_Count.text = "x"+info.sRewardCount;
			break;
		case "CASH":
			sp_Item.spriteName = "shop_diamond_64";
			lb_Count.text = "x"+info.sRewardCount;
			break;
		case "ITEM":
			// ITEM rewards hold the sprite name and the count as "name,count". Without a comma,
			// the icon and the count text are left as they were.
			string[] itemCount = info.sRewardCount.Split(',');
			if(itemCount.Length>1)
			{
				sp_Item.spriteName = itemCount[0];
				lb_Count.text = "x"+itemCount[1];
			}

			break;
		case "UNIT":
			break;
		}

		// The clear mark is hidden when Progress is true and shown when it is false.
		if(info.Progress)
		{
			m_gClearMark.gameObject.SetActive(false);
		}
		else
		{
			m_gClearMark.gameObject.SetActive(true);
		}
	}
}

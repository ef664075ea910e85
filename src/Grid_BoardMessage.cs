/*
 * Sets up one guest-book row: Init localizes the date label, caches the row's widgets and wires
 * its delete button to hide the row and close the gap it leaves in the parent scroll view.
 */
using UnityEngine;
using PritaDor;

public class Grid_BoardMessage : Form_Base 
{
	UISprite sp_ProfileImage = null;
	UILabel lb_Date = null;
	UILabel lb_Message = null;
	UILabel lb_Nickname = null;
	UILabel lb_New = null;
	MIButton bt_Delete = null;

	public void Init()
	{
		GetLabel("lb_Date").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Message2");
		sp_ProfileImage = GetSprite("sp_ProfileImageBG/sp_ProfileImage");
		lb_Date = GetLabel("lb_Date");
		lb_Message = GetLabel("lb_Message");
		lb_New = GetLabel("lb_New");
		lb_Nickname = GetLabel("lb_Nickname");
		bt_Delete = GetButton("bt_Delete");

		bt_Delete.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{
			gameObject.SetActive(false);
			Transform tf = transform.parent;
			UIScrollView scroll = tf.GetComponent<UIScrollView>();

			int index = 0;
			// Only active siblings get a slot, using the same 150-unit spacing from y = 100 as the
			// row creator. With rows at 100, -50 and -200, deleting the middle one moves the last
			// to -50. The deleted row is already inactive here, so it is skipped.
			for (int i = 0; i < tf.childCount; i++)
			{
				if (!tf.GetChild(i).gameObject.activeInHierarchy)
					continue;
				tf.GetChild(i).localPosition = new Vector3(0, -index * 150 + 100, 0);
				index++;
			}
				
			scroll.ResetPosition();
			arg.Button.ClickFinish();
		};
	}
}

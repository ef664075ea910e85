/*
 * Writes "Name (now/max)" into the sibling UILabel and wraps the current count in NGUI's red
 * [FF0000] tag while it is below max.
 */
using UnityEngine;

public class UILabelMaxColor : MonoBehaviour {
	
	public void MaxColorSet(int maxNum, int nowNum, string ItemName)
	{
		UILabel label = GetComponent<UILabel>();
		if(label != null){
			if(maxNum > nowNum){
				label.text = string.Format("{0} ([FF0000]{1}[-]/{2})",ItemName,nowNum,maxNum);
			}
			else
			{
				label.text = string.Format("{0} ({1}/{2})",ItemName,nowNum,maxNum);
			}
		}
	}
}

/*
 * Shows one gift slot. SetInfo fills the count, icon and background from a GiftItemInfo,
 * SetForSpecialItem swaps in a fixed gift icon and hides the count, and PlaySpecialEffect then
 * lights and animates the slot. Child widgets are looked up by name on first use and cached in the
 * fields.
 */
using UnityEngine;

public class GiftItem : MonoBehaviour {

	public class GiftItemInfo{
		public string sItemCode = string.Empty;
		public bool	bBlockGift = false;
		public int iItemCount = 0;

		public EGiftType eGiftType;
	}

	UILabel lb_Count;
	UISprite sp_Item;
	UISprite sp_Background;

	UISprite sp_Light;

	private GameObject checkMark;
	
	/// <summary>
	/// The prefab must have a child named Checkmark. It is found on the first call and cached for
	/// later calls.
	/// </summary>
	public void SetCheckMark(bool show=true){
		if(checkMark == null){
			checkMark = transform.FindChild("Checkmark").gameObject;
		}
		checkMark.SetActive(show);
	}

	public void SetInfo(GiftItemInfo itemInfo){
		bool isBlockGift = itemInfo.bBlockGift;
		int	iItemCount = itemInfo.iItemCount;
		string sItemCode = itemInfo.sItemCode;
		SetCount(iItemCount);
		SetItemImage(sItemCode);
		SetBackground(isBlockGift);
		// SetForSpecialItem uses the same scale, 1.3 on x and y with z left at 1.
		transform.localScale = new Vector3(1.3f,1.3f,1);
	}

	public void SetCount(int value) {
		if(lb_Count == null){
			lb_Count = transform.FindChild("lb_Count").GetComponent<UILabel>();
		}

		if(lb_Count != null) {
			lb_Count.text = value.ToString();
		}
	}

	private void SetBackground(bool isBlockGift) {
		if(sp_Background == null) {
			sp_Background = transform.FindChild("sp_Background").GetComponent<UISprite>();
		}

		if(sp_Background != null) {
			if(isBlockGift) {
				//블락기프트일 경우 유닛블락 이미지로 셋팅한다.
				sp_Background.spriteName = "inven_slot_0";
			} else {
				//블락기프트 아닐 경우 최상단 백그라운드로 셋팅한다.
				sp_Background.spriteName = "inven_slot_4";
			}
		}
	}

	public void SetItemImage(string value) {
		if(sp_Item == null){
			sp_Item = transform.FindChild("sp_Item").GetComponent<UISprite>();
		
		}

		if(sp_Item != null) {
			if(!sp_Item.gameObject.activeSelf) {
				sp_Item.gameObject.SetActive(true);
			}

			// Currency codes map to prefixed lower-case sprite names, so GOLD becomes shop_gold
			// and HEART becomes lobby_heart. Any other code is used directly as the sprite name,
			// so it must match a sprite in the atlas.
			if(value.Equals("GOLD")||value.Equals("DIAMOND")) {
				sp_Item.spriteName = "shop_"+value.ToLower();
			} 
			else if(value.Equals("HEART")) {
				sp_Item.spriteName = "lobby_"+value.ToLower();
			}
			else{
				sp_Item.spriteName = value;
			}

		}
	}

	//블락 기프트의 경우, 백 그라운드까지 이미지로 바꿈.
	public void SetForSpecialItem() {
		SetItemImage("icon_giftshop");

		//숫자가 보이지 않도록 처리합니다.
		CloseBackgroundCount();

		transform.localScale = new Vector3(1.3f,1.3f,1);

	}

	//숫자 배경을 숨긴다.
	private void CloseBackgroundCount() {
		if(sp_Background == null) {
			sp_Background = transform.FindChild("sp_Background").GetComponent<UISprite>();
		}

		if(sp_Background != null) {
			sp_Background.spriteName = "inven_slot_4";
			
			// The background stays active but is scaled almost to nothing, so it disappears
			// without being deactivated.
			sp_Background.transform.localScale = new Vector3(0.01f, 0.01f, 0);
		}

		if(lb_Count == null) {
			lb_Count = transform.FindChild("lb_Count").GetComponent<UILabel>();
		}

		//클래스 변수 상관없이 숫자는 제거한다.
		if(lb_Count != null) {
			lb_Count.gameObject.SetActive(false);
		}
	}


//깜짝 기프트! 연출
	public void PlaySpecialEffect() {

		if(sp_Light == null) {
			sp_Light = transform.FindChild("sp_Light").GetComponent<UISprite>();
		}

		sp_Light.spriteName = "special_light";

		if(!sp_Light.gameObject.activeSelf) {
			sp_Light.gameObject.SetActive(true);
		}		

		//아이템의 알파 애니메이션을 실행합니다.
		TweenAlpha alphaAnim = sp_Item.gameObject.GetComponent<TweenAlpha>();
		// Enabling the tween components starts the animations. sp_Item and sp_Background are not
		// looked up here, so earlier SetItemImage and background calls must have cached them.
		alphaAnim.enabled = true;

		//백그라운드의 scale 애니메이션을 실행합니다.
		TweenScale zoomAnim = sp_Background.gameObject.GetComponent<TweenScale>();
		zoomAnim.enabled = true;
	}
}

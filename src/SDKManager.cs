/*
 * Bridges game screens and the device billing and platform layer from one scene-surviving object
 * that registers itself as GameDataManager.Instance.m_SDKControl. Forms call into it for logout,
 * account removal, version checks, shop lists and purchases. Purchases go to DeviceManager, and
 * their results come back through the DeviceManager events that CheckAPI subscribes before it
 * loads the lobby. Product lookups translate between sCashID and sInAppID_Offline by scanning
 * CashProductInfoList and SpecialCashProductInfoList.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using PritaDor;

public class SDKManager : MonoBehaviour
{
	public enum InAppItemName
	{
		Package1,
		Package2,
		Package3,
		Package4,
		MagicJar,
		SpecialSlotOpen,
		Item1,
		Item2,
		Item3,
		Item4,
		Item5,
		Item6,
		Item7,
	}

	/// <summary>
	/// Cached in Start. GameSecede, GameLogout and UpdateFriendList read it, so calling them before
	/// Start runs gives a null reference.
	/// </summary>
	private GameDataManager gameDataManager;
	
	/// <summary>
	/// Awake runs before any Start, so m_SDKControl is set before other objects' Start methods run.
	/// DontDestroyOnLoad keeps this object across scene loads.
	/// </summary>
	public void Awake()
	{
		GameDataManager.Instance.m_SDKControl = this;
		DontDestroyOnLoad(gameObject);
	}
	
	public void Start()
	{
		gameDataManager = GameDataManager.Instance;
	}
	
	
	/// <summary>
	/// PCandUseSDKPlatformKAKAO returns false on every path, so this goes straight to
	/// ActiveSecedeMessage. The other branch would defer the message to the callback passed to
	/// KakaoUnregister.
	/// </summary>
	public void GameSecede(Form_Setting setting)
	{
		if(gameDataManager.m_SDKControl.PCandUseSDKPlatformKAKAO())
		{
			ForKakao.Instance.KakaoUnregister(() => {setting.ActiveSecedeMessage();},null); 
		}
		else
		{
			setting.ActiveSecedeMessage();
		}
	}
	
	public void GameSecede(Form_SettingChina setting)
	{
		if(gameDataManager.m_SDKControl.PCandUseSDKPlatformKAKAO())
		{
			ForKakao.Instance.KakaoUnregister(() => {setting.ActiveSecedeMessage();},null); 
		}
		else
		{
			setting.ActiveSecedeMessage();
		}
	}
	
	/// <summary>
	/// Follows the same branch as GameSecede, so setting.Logout() runs directly rather than from
	/// the KakaoLogout callback.
	/// </summary>
	public void GameLogout(Form_Setting setting)
	{
		if(gameDataManager.m_SDKControl.PCandUseSDKPlatformKAKAO())
		{
			ForKakao.Instance.KakaoLogout(() => {setting.Logout();});
		}
		else
		{
			setting.Logout();
		}
	}
	
	public void GameLogout(Form_SettingChina setting)
	{
		if(gameDataManager.m_SDKControl.PCandUseSDKPlatformKAKAO())
		{
			ForKakao.Instance.KakaoLogout(() => {setting.Logout();});
		}
		else
		{
			setting.Logout();
		}
	}
	
	public void UpdataFriendList()
	{
	}
	
	/// <summary>
	/// GetGCMID, GetPlatformURL and PCandUseSDKPlatformKAKAO give the same value whether or not the
	/// editor is running.
	/// </summary>
	public string GetGCMID()
	{
		if(Application.isEditor)
			return string.Empty;
		return string.Empty;
	}

	public string GetPlatformURL()
	{
		if(Application.isEditor)
			return string.Empty;
		return string.Empty;
	}
	
	public bool PCandUseSDKPlatformKAKAO()
	{
		if(Application.isEditor)
			return false;
		return false;
	}
	
	public void SDKInit()
	{
		if(Application.isEditor)
			return;
	}
	
	public void GCMInit()
	{
		if(Application.isEditor)
			return;
	}
	
	/// <summary>
	/// Opens the Login form only in the editor. On a device this method does nothing.
	/// </summary>
	public void LoginStart(LoginSceneControl loginSceneControl)
	{
		if(Application.isEditor)
		{
			
			gameDataManager.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Login,false,true);
			return;
		} 
	}
	
	/// <summary>
	/// Subscribes the purchase handlers first, then marks billing as initialised and loads the
	/// lobby. Because the handlers are added with +=, each call adds one more subscriber to each
	/// DeviceManager event.
	/// </summary>
	public void CheckAPI(LoginSceneControl loginSceneControl)
	{
		DeviceManager.Instance.evPurchaseFailure += (i, o) =>
		{
			MonoSingleton<SLDatabase>.Instance.tbShop.PayFailureEvent(i);
		};
		
		DeviceManager.Instance.evPurchaseSuccess += (i, o) =>
		{
			string productId = i["productId"];
			MonoSingleton<SLDatabase>.Instance.tbShop.PaySuccessForResultFromSL(productId);
			
			// The null check guards against a callback arriving while no scene control is
			// registered.
			if(GameDataManager.Instance.m_cNowOpenSceneControl != null)
				GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(false);
		};
		LoginSceneControl.m_bBillingInit = true; 
		gFunction.ChangeScene(Loading.LoadScene.LOBBY);
	}
	
	/// <summary>
	/// Builds a comma-joined list of leaderboard friend ids, leaving out the player's own id, and
	/// posts it with no callback. Friends "a" and "b" plus the player give "a,b". With no friends
	/// the list is an empty string.
	/// </summary>
	private void UpdateFriendList()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		string all = string.Empty;
		
		foreach (KeyValuePair<string,KakaoGameFriends.LeaderboardFriend> keyPair in KakaoGameFriends.Instance.leaderboardFriends) 
		{
			if(keyPair.Value.userid != gameDataManager.UserInfo.sUserID)
			{
				all = string.IsNullOrEmpty(all) ? keyPair.Value.userid : all + "," + keyPair.Value.userid;
			}
		}
		
		parameters.Add("friendList", all);
		MINetworkUtil.Instance.WebConnect("/Login/UpdateFriendList", parameters,null);	
	}
	
	public void PurchaseItemSpecialItem()
	{
		DeviceManager.Instance.SpecialItemPurchaseItem("S20",20);			
	}

	/// <summary>
	/// Searches CashProductInfoList before SpecialCashProductInfoList, so a match in the regular
	/// list wins if both lists hold the id. Returns string.Empty when neither list matches.
	/// </summary>
	public string CashID(string productID)
	{
		gStruct.CashProductInfo cashProductInfo = new gStruct.CashProductInfo();
		
		for(int i=0;i<GameDataManager.Instance.CashProductInfoList.Count;i++)
		{
			cashProductInfo = GameDataManager.Instance.CashProductInfoList[i];
			
			if(productID == cashProductInfo.sInAppID_Offline)
			{
				return cashProductInfo.sCashID;
			}
		}
		
		for(int i=0;i<GameDataManager.Instance.SpecialCashProductInfoList.Count;i++)
		{
			cashProductInfo = GameDataManager.Instance.SpecialCashProductInfoList[i];
			
			if(productID == cashProductInfo.sInAppID_Offline)
			{
				return cashProductInfo.sCashID;
			}
		}
		
		return string.Empty;
	}
	
    /// <summary>
    /// Searches only SpecialCashProductInfoList. Unlike CashID, it returns null rather than
    /// string.Empty when nothing matches.
    /// </summary>
    public string PurchaseItemInAppType(string cashID)
	{
		object[] objArray = new object[1];
		gStruct.CashProductInfo cashProductInfo = new gStruct.CashProductInfo();
		
		for(int i=0;i<GameDataManager.Instance.SpecialCashProductInfoList.Count;i++)
		{
			cashProductInfo = GameDataManager.Instance.SpecialCashProductInfoList[i];
			if(cashID == cashProductInfo.sCashID)
			{
				return cashProductInfo.sInAppID_Offline;
			}
		}
		
		return null;
	}
	
    /// <summary>
    /// Reverse lookup over CashProductInfoList only. Returns null when no sCashID matches.
    /// </summary>
    public string ShopItemPurchaseItemInAppType(string cashID)
	{
		gStruct.CashProductInfo cashProductInfo = new gStruct.CashProductInfo();
		
		for(int i=0;i<GameDataManager.Instance.CashProductInfoList.Count;i++)
		{
			cashProductInfo = GameDataManager.Instance.CashProductInfoList[i];
			
			if(cashID == cashProductInfo.sCashID)
			{
				return cashProductInfo.sInAppID_Offline;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Searches the special list before the regular one and joins price and amount with a dash. For
	/// example, iCashPrice 6 and iCashAmount 60 give "6-60". Returns null in the editor or when
	/// nothing matches.
	/// </summary>
	public string UMPayReport(string payCode)
	{
		if(!Application.isEditor)
		{
			gStruct.CashProductInfo cashProductInfo		= new gStruct.CashProductInfo();
			
			string price = null;
			
			for(int i=0;i<GameDataManager.Instance.SpecialCashProductInfoList.Count;i++)
			{
				cashProductInfo = GameDataManager.Instance.SpecialCashProductInfoList[i];
				if(cashProductInfo.sInAppID_Offline == payCode)
				{
					 return cashProductInfo.iCashPrice.ToString()+"-"+cashProductInfo.iCashAmount.ToString();
				}
			}
		
			for(int i=0;i<GameDataManager.Instance.CashProductInfoList.Count;i++)
			{
				cashProductInfo = GameDataManager.Instance.CashProductInfoList[i];
				if(cashProductInfo.sInAppID_Offline == payCode)
				{
					return cashProductInfo.iCashPrice.ToString()+"-"+cashProductInfo.iCashAmount.ToString();
				}
			}
		}
		return null;
	}
	
	public string GetPlatformName()
	{
		return gConstant.SDKPlatform.ANDROID_THREEPAY.ToString();
	}
	
	/// <summary>
	/// Works only in the editor, using the UserID and Password saved in PlayerPrefs. These come
	/// back as empty strings if they were never saved.
	/// </summary>
	public void Login(LoginSceneControl login)
	{
		if(!Application.isEditor) return;
		login.Login(PlayerPrefs.GetString("UserID"),PlayerPrefs.GetString("Password"),LoginSceneControl.LoginType.LOGIN);
	}
	
	public string Price()
	{
		return "¥ 20 元";
	}
	
	public void FriendSetActive(Form_Main main)
	{
		main.SetChinaUI(true,true);
	}
	
	public void InfoButtonClickEvent(Form_Main main, ButtonClickEventArgs arg)
	{
		main.InfoButtonClicked(Form_Main.InfoButtonState.SETTING, BaseSceneControl.FormName.SettingChina, arg.Button);
	}
		
	public void ChineImageControl(Form_Shop shop)
	{
		shop.sp_Special.SetDimensions(237,84);
		shop.sp_Title.SetDimensions(164,64);
	}
	
	/// <summary>
	/// Uses the same currency text as Price, so an iCashPrice of 6 gives "¥ 6 元".
	/// </summary>
	public string shopItemPrice(gStruct.CashProductInfo m_MyCashProductInfo, GameObject ios)
	{
		return "¥ " + m_MyCashProductInfo.iCashPrice.ToString() + " 元";
	}
	
	/// <summary>
	/// The result arrives later through the DeviceManager events subscribed in CheckAPI.
	/// </summary>
	public void PurchaseItem(gStruct.CashProductInfo m_MyCashProductInfo)
	{
		DeviceManager.Instance.PurchaseItem(m_MyCashProductInfo.sInAppID_Offline,m_MyCashProductInfo.iCashPrice); 
	}

	public void ChinaMobileReport()
	{
	} 
	
	/// <summary>
	/// The editor skips the check. Below MIN_VERSION the only handler does nothing, so
	/// GetInviteInfo is never reached. Below CURRENT_VERSION only Cancel continues. Otherwise it
	/// continues at once.
	/// </summary>
	public void VersionCheck(LoginSceneControl login)
	{
		if(Application.isEditor)
		{
			login.GetInviteInfo();
			return;
		}
		
		// Versions compare as floats, so "1.10" parses to 1.1 and counts as older than "1.9". A
		// string such as "1.2.3" makes float.Parse throw FormatException.
		if(!Application.isEditor && float.Parse(GameDataManager.Instance.GameConfig.MIN_VERSION) > float.Parse(DeviceManager.Instance.GetVersion()))
		{
			Form_MessageBox box = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("MinVersion"),"NOTICE",false);
			box.Button_OK.ButtonClicked += (ButtonClickEventArgs ar, System.Object ob) =>
			{
				return;
			};
		}
		else if(!Application.isEditor && float.Parse(GameDataManager.Instance.GameConfig.CURRENT_VERSION) > float.Parse(DeviceManager.Instance.GetVersion()))
		{
			Form_MessageBox box = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("NewVersion"),"NOTICE",true);
			box.Button_OK.ButtonClicked += (ButtonClickEventArgs ar, System.Object ob) =>
			{
				return;
			};
			
			box.Button_Cancel.ButtonClicked += (ButtonClickEventArgs ar, System.Object ob) =>
			{
				login.GetInviteInfo();
				return;
			};
		}
		else
		{
			login.GetInviteInfo();
		}
	}
	
	public void SDKTitleChange(LoginSceneControl login)
	{
		// CHI_Title must be a GameObject prefab that carries an Animator, because m_TitleAnimator
		// is dereferenced below.
		Transform m_SDKTitle = ((GameObject)Instantiate(login.CHI_Title)).transform;
			
		// Setting parent keeps the world transform, so the local position and scale are reset
		// afterwards to place the title at the parent's origin at unit scale.
		m_SDKTitle.parent = login.transform;
		m_SDKTitle.localPosition = Vector3.zero;
		m_SDKTitle.localScale = Vector3.one;
		m_SDKTitle.gameObject.name = "Title";
		login.m_TitleAnimator = m_SDKTitle.GetComponent<Animator>();
		
		login.m_TitleAnimator.gameObject.SetActive(true);
	}
	
	public void FormShopEventLabelSetting(UILabel label1 , UILabel label2)
	{
		LanguageManager lm = GameDataManager.Instance.m_LanguageControl;
		
		label1.text = lm.XMLGetText("Bonus");
        label2.text = lm.XMLGetText("Form_Shop11");
	}
	
	public List<gStruct.CashProductInfo> FormShopList()
	{
		// Keeps every entry whose sCashID contains an upper-case "C" anywhere, since Contains is
		// case-sensitive.
		return GameDataManager.Instance.CashProductInfoList.FindAll(obj => obj.sCashID.Contains("C"));
	}

	public void FormShopHeartList(Form_ShopListView listView)
	{
        List<gStruct.ItemInfo> item = new List<gStruct.ItemInfo>();
        List<gStruct.CashProductInfo> cash = new List<gStruct.CashProductInfo>();

        // Both lists are filtered by an exact code and may be empty. They are passed by ref, so
        // CreateGrid can replace them.
        item = GameDataManager.Instance.HeartItemInfoList.FindAll(obj => obj.sShopItemCode.Equals("P0000054"));
        cash = GameDataManager.Instance.CashProductInfoList.FindAll(obj => obj.sCashID.Equals("F60"));

		listView.CreateGrid(ref item, ref cash);
	}
	
	public void SetAutoButtonState(MIButton button)
	{
		button.gameObject.SetActive(false);
	}
	
	public void LoginSceneControlIntroImageControl(LoginSceneControl login)
	{
		
	}
	
	public bool SpecialSlot()
	{
		return true;
	}
	
	public void SpecialItemPurchaseItem()
	{
		DeviceManager.Instance.SpecialItemPurchaseItem("S80",8);
	}
	
	public void TowerBuyUpgradeItemPurchaseItem()
	{
		DeviceManager.Instance.SpecialItemPurchaseItem("S120",20);
	}
	
	public void PakageEliteUnitItemPurchaseItem()
	{
		DeviceManager.Instance.SpecialItemPurchaseItem("P5",20);
	}
	
	public void PakageGoldItemPurchaseItem()
	{
		DeviceManager.Instance.SpecialItemPurchaseItem("P6",10);
	}
	
	public void ShopPurchaseItem(string cashID)
	{
		DeviceManager.Instance.ShopItemPurchaseItem(cashID);
	}

	public void MoreGame()
	{
		DeviceManager.Instance.MoreGame();
	}
	
	public void ExitGame()
	{
		DeviceManager.Instance.ExitGame();
	}
	
	public void CustomExitGame()
	{
		Form_MessageBox box = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("LobbySceneControl1"), GameDataManager.Instance.m_LanguageControl.XMLGetText("LobbySceneControl2"),true);
		box.Button_OK.ButtonClicked += (ButtonClickEventArgs arg, System.Object obj) => 
		{
			Application.Quit();
		};
	}
	
	public bool GetIMEIAndMacAddress() //Device 정보 취합 필요 여부
	{
		return false;
	}
	
	/// <summary>
	/// True only when the device reports exactly 1.
	/// </summary>
	public bool GetMoreGameState()
	{
		if(DeviceManager.Instance.GetMoreGameState() == 1)
		{
			return true;
		}
		return false;
	}
}

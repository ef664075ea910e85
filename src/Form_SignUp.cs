/*
 * Collects an ID and a password entered twice and validates them in Check. Only when every rule
 * passes does it hand the ID and password to the login scene control as a NEW login. Each failed
 * rule shows one localized message under its field and stops there, so at most one error is
 * visible at a time.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class Form_SignUp : Form_Base
{
	public Form_SignUp ()
	{
	}
	
	private MIButton bt_Close;			// 팝업닫기 버튼
	private MIButton bt_Sign;			// 가입하기 버튼
	
	
	private UIInput Input_ID;			// 인풋 아이디
	private UIInput Input_PW;			// 인풋 비밀번호
	private UIInput Input_RPW;			// 인풋 비밀번호 재확인
	
	private UILabel lb_CheckID;			// 인풋 아이디 체크
	private UILabel lb_CheckPW;			// 인풋 비밀번호 체크
	private UILabel lb_CheckRPW;		// 인풋 비밀번호 재확인 체크
	
	private void Start()
	{
		StartShowAnimation(false, 0.6f, 0.0f);
		
		this.gameObject.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.Automatic;
		
		this.Input_ID = this.transform.FindChild("Input_ID").GetComponent<UIInput>();
		this.Input_PW = this.transform.FindChild("Input_PW").GetComponent<UIInput>();
		this.Input_RPW = this.transform.FindChild("Input_RPW").GetComponent<UIInput>();
		
		// 언어값 셋팅
		this.GetLabel("Input_ID/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login9");
		this.GetLabel("Input_PW/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login10");
		// Both password fields use the same placeholder text key.
		this.GetLabel("Input_RPW/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login10");
		
		this.lb_CheckID = this.GetLabel("lb_CheckID");
		this.lb_CheckPW = this.GetLabel("lb_CheckPW");
		this.lb_CheckRPW = this.GetLabel("lb_CheckRPW");
		
		//	버튼 가져오기
		this.bt_Close = this.GetButton("bt_Close");
		this.bt_Sign = this.GetButton("bt_Sign");
		
		//	이벤트 연결
		bt_Close.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(this.CloseButtonClicked);
		// The cast expects this form to be open under a LoginSceneControl; the button is released
		// whether or not Check passed.
		bt_Sign.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object obj)
		{
			// 로그인 넘기기
			if( this.Check() == true )
			{
				(GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl).Login( Input_ID.value, Input_PW.value, LoginSceneControl.LoginType.NEW );
			}

			arg.Button.ClickFinish();
		};
	}
	
	private bool Check()
	{
		// All three error labels are hidden first, so a message from an earlier attempt does not
		// stay on screen.
		lb_CheckID.gameObject.SetActive(false);
		lb_CheckPW.gameObject.SetActive(false);
		lb_CheckRPW.gameObject.SetActive(false);


		if( string.IsNullOrEmpty( Input_ID.value ) == true ) 
		{
			lb_CheckID.text = "[f03040]"+GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login1");
			lb_CheckID.gameObject.SetActive(true);
			return false;
		}
		
		if( string.IsNullOrEmpty( Input_PW.value ) == true ) 
		{
			lb_CheckPW.text = "[f03040]"+GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login2");
			lb_CheckPW.gameObject.SetActive(true);
			return false;
		}
		
		if( string.IsNullOrEmpty( Input_RPW.value ) == true ) 
		{
			lb_CheckRPW.text = "[f03040]"+GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login3");
			lb_CheckRPW.gameObject.SetActive(true);
			return false;
		}
		
		// Order matters: emptiness is checked before the match, and the match before the character
		// rules, so the message shown belongs to the first rule that fails.
		if( Input_RPW.value != Input_PW.value ) 
		{
			lb_CheckRPW.text = "[f03040]"+GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login4");
			lb_CheckRPW.gameObject.SetActive(true);
			return false;
		}
		
		// An ID needs at least four characters: abc, with length 3, fails, while abcd passes.
		if( !CheckString( Input_ID.value, true ) || Input_ID.value.Length <= 3) 
		{
			lb_CheckID.text = "[f03040]"+GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login5");
			lb_CheckID.gameObject.SetActive(true);
			return false;
		}
		
		// A password needs at least six characters: abc123 passes and abc12 fails.
		if( !CheckString( Input_PW.value, false ) || Input_PW.value.Length <= 5) 
		{
			lb_CheckPW.text = "[f03040]"+GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login6");
			lb_CheckPW.gameObject.SetActive(true);
			return false;
		}

		return true;
	}
	
	private bool CheckString( string id, bool n_bID)
	{
		if(n_bID == true)
		{
			// Only ASCII letters and digits are allowed in an ID. The * quantifier would accept an
			// empty string, but Check has already rejected empty input.
			string name = "^[a-zA-Z0-9]*$";
			bool isValid = Regex.IsMatch(id, name);

			return isValid;
		}
		
		// Passwords may also use the symbols ! @ # $ % ^ & * ( ) besides letters and digits; any
		// other character, a space included, fails.
		string pass = "^[a-zA-Z0-9!@#$%^&*()]*$";
		bool isValidPW = Regex.IsMatch(id, pass);

		return isValidPW;
	}
}

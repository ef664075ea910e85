/*
 * A friend popup whose Start only wires the close button; OnClose closes the form and then
 * releases the clicked button.
 */
using UnityEngine;

public class Form_SimpleFriend : Form_Base 
{
	private MIButton bt_Close;
	
	public void Start()
	{
		bt_Close = this.GetButton("CloseButton");
		bt_Close.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(OnClose);	
		
	}
	
	public void Init(JSONObject json, ProfileButton.ProfileState state)
	{

	}

	private void OnClose(PritaDor.ButtonClickEventArgs arg, object obj)
	{
		Close ();
		arg.Button.ClickFinish();
	}



}

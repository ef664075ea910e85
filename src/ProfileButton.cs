/*
 * Places a profile image button on a StageButton and offsets overlapping buttons by their index.
 * It loads the friend's picture when enabled. A click either asks the stage button to spread its
 * profile buttons or requests the user's info and opens the user info form. StageButton creates
 * these through AddProfileButton and reads its ProfileButtonOpen and ProfileButtonCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class ProfileButton : MonoBehaviour
{
    public enum ProfileState
    {
        USER = 0,
        FRIEND,
        OTHER
    }
 
    UITexture tx_ProfileImage;
    ProfileState m_ProfileState;
    StageButton m_MyStageButton;
    gStruct.FriendBestStage m_FriendInfo;

    string m_sUserID;

    int m_MyNumber;

    bool m_bInit = false;
    public void Start()
    {
        if (!m_bInit)
        {
            m_bInit = true;
            tx_ProfileImage = transform.FindChild("tx_ProfileImage").GetComponent<UITexture>();
        }
    }
    public void Init(ProfileState state, StageButton stagebtn, gStruct.FriendBestStage friendInfo, int mynum, int right)
    {
        if (!m_bInit)
        {
            Start();
        }
        m_ProfileState = state;

        m_MyStageButton = stagebtn;

        m_MyNumber = mynum;

        m_FriendInfo = friendInfo;

        transform.parent = stagebtn.transform;

        transform.localScale = Vector3.one;
        transform.position = stagebtn.transform.position;

        // Each index shifts 8 units further out and down. For example, index 2 with right = -1
        // gives an offset of (101, -16).
        transform.localPosition += new Vector3((-85 - m_MyNumber * 8) * right, -m_MyNumber * 8, 0);


        gameObject.SetActive(true);

        m_sUserID = friendInfo.sUserID;
    }
    public void OnEnable()
    {
        if (!m_bInit)
        {
            Start();
        }
        // Loads a picture only while the texture is still the one named pvp_bg_photo, so a picture
        // already set is not requested again.
        if (tx_ProfileImage.mainTexture.name == "pvp_bg_photo")
        {
            string str = m_FriendInfo.sPlatformURL;

            // A null or empty URL skips loading.
            if (str != null && str != string.Empty)
            {
                StartCoroutine(SetProfile(str));
            }
        }
    }
    IEnumerator SetProfile(string url)
    {
        yield return StartCoroutine(gFunction.GetProfileImage(url, tx_ProfileImage));

        UIWidget[] arrWidget = transform.GetComponentsInChildren<UIWidget>();

        for (int i = 0; i < arrWidget.Length; i++)
        {
            // Lower indices get higher depths: index 0 adds 2500 and index 1 adds 2495.
            arrWidget[i].depth += (500 - m_MyNumber) * 5;
        }
    }
    public void OnClick()
    {
        // Only the button at index 0 spreads the group, and only when the group is closed and has
        // more than one button. Every other click requests the user info.
        if (m_MyNumber == 0 && !m_MyStageButton.ProfileButtonOpen && m_MyStageButton.ProfileButtonCount > 1)
        {
            m_MyStageButton.OpenProfileButtons();
        }
        else
        {
            MINetworkUtil.Instance.WebConnect("/Login/GetUserInfo", null, (arg, obj) => 
            { 
                // When the request fails, nothing happens.
                if (arg.Result)
                {
                    JSONObject JsonResult = (JSONObject)obj;

                    Form_UserInfo form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UserInfo) as Form_UserInfo;

                    form.Init(JsonResult, m_ProfileState);
                }
                
            }, true, m_sUserID);
        }
    }
	
}

/*
 * Wraps the Kakao native SDK for a Unity game as a lazily created singleton that persists across
 * scenes. Each public method forwards one SDK call and attaches its own completion and error
 * handlers. At start-up, Init's completion asks the SDK whether the user is already authorized.
 * onAuthorized then either fetches user data or moves the login scene on to its next form, and
 * KakaoLogin reaches the same user-data fetch after a manual login. That fetch chains game info,
 * game user info and friend loading, each started from the previous one's completion. Leaderboard
 * writes reload game user info on success, and leaderboard errors go through
 * ShowLeaderboardErrorMessage, which maps numeric SDK codes to popups.
 */
using KakaoResponseHandler;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ForKakao : MonoBehaviour
{
    #region 리더보드
    /// <summary>
    /// Only the member names reach the SDK, because calls pass leaderboard.ToString(). For example,
    /// Battle_1 is sent as the key "Battle_1", and the numeric values play no part in those calls.
    /// Renaming a member changes the key that is sent.
    /// </summary>
    public enum Leaderboard
    {
        DEFAULT = 0,
        Area000_1 = 1,
        Area000_2 = 2,
        Battle_1 = 3,
    }
    #endregion
    /// <summary>
    /// Set only by the Instance getter, and holds the one component that the getter creates.
    /// </summary>
    private static ForKakao _instance;
    public static ForKakao Instance
    {
        get
        {
            if (_instance == null)
            {
                // Instance creates its own GameObject and adds the component to it, so Unity
                // MonoBehaviour callbacks run on it.
                _instance = new GameObject("ForKakao").AddComponent<ForKakao>();
                // Keeps the object alive across scene loads, so the screenshot coroutines it
                // starts are not stopped by a scene change destroying it.
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    #region 액션
    /// <summary>
    /// Static delegate slots typed by the SDK's callback signatures, one per operation, shared by
    /// every instance of the class.
    /// </summary>
    private static delegateLoginError loginError;
    private static delegateLocalUserError kakaoGetUserInfoError;
    private static delegateFriendsComplete friendsComplete;
    private static delegateFriendsError kakaoFriendError;
    private static delegateLogoutComplete kakaoLogoutComplete;
    private static delegateLogoutError kakaoLogoutError;
    private static delegateUnregisterComplete unRegisterComplete;
    private static delegateUnregisterError unRegisterError;

    private static delegateSendMessageComplete sendMessageComplete;
    private static delegateSendMessageError sendMessageError;
    private static delegateSendMessageComplete sendInviteMessageComplete;
    private static delegateSendMessageError sendInviteMessageError;
    private static delegateSendMessageComplete sendInviteQuitMessageComplete;
    private static delegateSendMessageError sendInviteQuitMessageError;

    private static delegateSendImageMessageComplete sendImageMessageComplete;
    private static delegateSendImageMessageError sendImageMessageError;
    private static delegateSendInviteImageMessageComplete sendInviteImageMessageComplete;
    private static delegateSendInviteImageMessageError sendInviteImageMessageError;
    private static delegateSendInviteImageMessageComplete sendInviteImageMessageComplete_leaderboard;
    private static delegateSendInviteImageMessageError sendInviteImageMessageError_leaderboard;

    private static delegatePostStoryComplete postStoryComplete;
    private static delegatePostStoryError postStoryError;

    #region 리더보드
    private static delegateLoadGameInfoComplete loadGameInfoComplete;
    private static delegateLoadGameUserInfoComplete loadGameUserInfoComplete;

    private static delegateLoadLeaderboardComplete loadLeaderboardComplete;
    private static delegateLoadGameFriendsComplete loadGameFriendsComplete;

    private static delegateSendGameMessageComplete sendGameMessageComplete;
    private static delegateSendGameMessageComplete sendHeartMessageComplete;

    private static delegateSendInviteGameMessageComplete sendInviteGameMessageComplete;

    private static delegateLoadGameMessagesComplete loadGameMessagesComplete;
    private static delegateBlockMessageComplete blockMessageComplete;
    #endregion

    #region 일부 액션용 롱프레스다이얼로그 (?)
    private static PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs> sendMessageHanlder;
    private static PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs> sendInviteMessageHanlder;
    private static PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs> SendQuitMessageHanlder;

    private static PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs> sendImageMessageHandler;
    private static PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs> sendInviteImageMessageHandler;


    private static delegateLoadGameFriendsComplete loadGameInviteFrindsComplete;
    #endregion

    #endregion

    // 토큰 저장, 초기화 등.
    public void Init(delegateInitComplete complete = null)
    {
        // The caller's complete delegate is combined with a lambda by +=. The caller's handler
        // runs first and then the authorization check; if complete is null, the combined delegate
        // is just the lambda. onTokens is handed over as the token callback so that tokens come
        // back into the SDK cache.
        KakaoNativeExtension.Instance.Init
            (complete += () =>
             {
                 KakaoNativeExtension.Instance.Authorized(onAuthorized);
             },
             onTokens
            );
    }

    //실제로 카카오톡 로그인 시도.
    public void KakaoLogin(delegateLoginComplete complete = null, delegateLoginError error = null)
    {
        // Precondition: the current scene control must be a LoginSceneControl, because the success
        // handler casts it with as and reads its login button. After hiding that button, the
        // handler starts the same user-info fetch that onAuthorized uses for an already authorized
        // user. The error lambda is empty, so only the caller's error delegate reacts.
        KakaoNativeExtension.Instance.Login(
            complete += () =>
            {
                Debug.LogError("KakaoLogin");

                ((GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl).bt_KakaoLogin).gameObject.SetActive(false);

                GetKakaoUserInfo();
            },
            error += (status, message) =>
            {

            }
        );
    }


    // 게임 내 유저 정보 가져오기.(+ 리더보드 정보)
    public void GetKakaoUserInfo(delegateLocalUserComplete complete = null, delegateLocalUserError error = null)
    {
        // The DeviceManager flag is set as soon as the local user arrives, before any leaderboard
        // data loads. The three leaderboard loads run in order, each passed as the completion of
        // the one before: game info, then game user info, then friends. Only the last one logs the
        // counts of leaderboard friends and KakaoTalk friends. Later steps start only from a
        // completion, and failures show the leaderboard error popup.
        KakaoNativeExtension.Instance.LocalUser(
            complete += () =>
            {
                DeviceManager.Instance.GetSDK_IDSuccess = true;

                LoadLeaderboardGameInfo(() =>
                {
                    LoadLeaderboardGameUserInfo(() =>
                    {
                        LoadLeaderboardFriend(() =>
                        {
                            Debug.Log("Friend List Count : " + KakaoGameFriends.Instance.leaderboardFriends.Count + " // "
                                          + KakaoGameFriends.Instance.kakaotalkFriends.Count);
                        });
                    });
                });
            },
            error += (status, message) =>
            {
                // 게임 내 유저 정보 가져오기 실패.
            }
        );
    }

    // 카카오톡 친구 가져오기
    public void GetKakaoFriend(delegateFriendsComplete complete = null, delegateFriendsError error = null)
    {
        // The wrapper's own handlers are empty, so any reaction to the friend list comes from the
        // caller's delegates.
        KakaoNativeExtension.Instance.Friends(
            complete += () =>
            { },
            error += (status, message) =>
            { }
        );
    }

    //카카오톡 로그아웃 처리
    public void KakaoLogout(delegateLogoutComplete complete)
    {
        // KakaoLogout takes no error parameter, and its error lambda is empty, so a failed logout
        // raises no popup. complete may still be passed as null, in which case += yields just the
        // empty lambda.
        KakaoNativeExtension.Instance.Logout(
            complete += () =>
            { }
            ,
            (status, message) =>
            { }
        );
    }

    //카카오톡 연결 해제 처리
    public void KakaoUnregister(delegateUnregisterComplete complete = null, delegateUnregisterError error = null)
    {
        // Both handlers are empty here as well; the outcome of unregistering is seen only through
        // the caller's delegates.
        KakaoNativeExtension.Instance.Unregister(
            complete += () =>
            {

            },
            error += (status, message) =>
            {

            }
        );
    }

    //카카오톡 메시지 보내기.
    public void SendMessage(KakaoFriends.Friend friend, delegateSendMessageComplete complete = null, delegateSendMessageError error = null)
    {
        // Sends a fixed text message with the parameter string "itemid=01&count=1" to the friend's
        // user id.
        KakaoNativeExtension.Instance.SendMessage("농장탈출! 테스트 메시지 입니다!!", friend.userid, "itemid=01&count=1",
            complete += () =>
            { },
            error += (status, message) =>
            { }
        );
    }

    //카카오톡 메시지 보내기
    public void SendMessage(string UserID, string Message, delegateSendMessageComplete complete = null, delegateSendMessageError error = null)
    {
        // Same call, but with caller-supplied text and a raw user id, keeping the same parameter
        // string.
        KakaoNativeExtension.Instance.SendMessage(Message, UserID, "itemid=01&count=1",
            complete += () =>
            { },
            error += (status, message) =>
            { }
        );
    }

    public void SendInviteMessage(KakaoFriends.Friend friend, delegateSendMessageComplete complete = null, delegateSendMessageError error = null)
    {
        // Same message call with the invite text; its parameter string differs from the plain
        // messages only in count=2.
        KakaoNativeExtension.Instance.SendMessage("농장탈출 초대 메시지! 같이 합시다!!!!!", friend.userid, "itemid=01&count=2", 
            complete += () =>
            { },
            error += (status, message) =>
            { }
        );
    }

    public void SendImageMessage(KakaoFriends.Friend friend, delegateSendImageMessageComplete complete = null, delegateSendImageMessageError error = null)
    {
        // CaptureScreenshot receives the bare name, while the existence check and the SDK receive
        // the full path. The code relies on the bare name landing under persistentDataPath, so
        // both must name the same file.
        string capturefile = "capture_for_image_message.png";
        string capturePath = Application.persistentDataPath + "/" + capturefile;
        // CaptureScreenshot writes the file asynchronously, so the send waits until the file at
        // capturePath exists.
        Dictionary<string, string> execParams = new Dictionary<string, string>();
        // A fixed nickname goes into the parameter dictionary; the first argument "1513" and this
        // dictionary are passed to the SDK as they stand.
        execParams.Add("nickname", "A Good Friend");

        // The SDK call is wrapped in a lambda, so it runs only when the coroutine calls send.
        // complete and error are combined with the empty handlers at that moment, not when
        // SendImageMessage returns.
        StartCoroutine(CaptureThenSend(capturefile, capturePath, () =>
        KakaoNativeExtension.Instance.SendImageMessage("1513", friend.userid, capturePath, "itemid=01&count=1", execParams,
            complete += () =>
            { },
            error += (status, message) =>
            { }
        )));
    }

    public void SendInviteImageMessage(KakaoGameFriends.KakaotalkFriend friend, delegateSendInviteImageMessageComplete complete = null, delegateSendInviteImageMessageError error = null)
    {
        Dictionary<string, string> execParams = new Dictionary<string, string>();

        // The sender name comes from KakaoGameUserInfo for a KakaoTalk friend; the
        // LeaderboardFriend overload reads it from KakaoLocalUser instead.
        execParams.Add("sender_name", KakaoGameUserInfo.Instance.nickname);

        KakaoNativeExtension.Instance.SendInviteImageMessage("2701", friend.userid, "itemid=02", execParams,
            complete += () =>
            { },
            error += (status, message) =>
            { }
        );
    }

    public void SendInviteImageMessage(KakaoGameFriends.LeaderboardFriend friend, delegateSendInviteImageMessageComplete complete = null, delegateSendInviteImageMessageError error = null)
    {
        Dictionary<string, string> execParams = new Dictionary<string, string>();

        // This overload reads nickName from KakaoLocalUser. It sends the same "2701" and
        // "itemid=02" arguments as the KakaotalkFriend overload.
        execParams.Add("sender_name", KakaoLocalUser.Instance.nickName);

        KakaoNativeExtension.Instance.SendInviteImageMessage("2701", friend.userid, "itemid=02", execParams,
            complete += () =>
            { },
            error += (status, message) =>
            { }
        );
    }

    //카카오톡 스토리
    public void PostToKakaoStory(delegatePostStoryComplete complete = null, delegatePostStoryError error = null)
    {
        // Uses its own file name, distinct from the image-message capture, because CaptureThenSend
        // deletes any file at the path before capturing.
        string capturefile = "capture_for_post_story.png";
        string capturePath = Application.persistentDataPath + "/" + capturefile;
        // Same asynchronous capture as SendImageMessage: the story post waits until the
        // screenshot is written.
        StartCoroutine(CaptureThenSend(capturefile, capturePath, () =>
        KakaoNativeExtension.Instance.PostToKakaoStory("This is testing", capturePath, "itemid=03",
            complete += () =>
            {
                // On success, a native alert appears after the caller's complete handler has run.
                KakaoNativeExtension.Instance.ShowAlertMessage("Complete post story!");
            },
            error += (status, message) =>
            { }
        )));
    }

    #region 리더보드
    public void LoadLeaderboardGameInfo(delegateLoadGameInfoComplete complete = null, delegateLoadGameInfoError error = null)
    {
        // Its own success handler is empty, so callers such as GetKakaoUserInfo continue the flow
        // through complete; errors go to the leaderboard popup.
        KakaoNativeExtension.Instance.loadGameInfo(complete += () =>
        {
        },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }
    public void LoadLeaderboardGameUserInfo(delegateLoadGameUserInfoComplete complete = null, delegateLoadGameUserInfoError error = null)
    {
        KakaoNativeExtension.Instance.loadGameUserInfo(complete += () =>
        {
        },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
                // Logs the failure again with status and message, although
                // ShowLeaderboardErrorMessage has already logged it.
                Debug.LogError(status + " : " + message);
            }
        );
    }
    public void UpdateUser(int nScore, int nExp, string sPublicData, string sPrivateData, delegateUpdateResultComplete complete = null, delegateUpdateResultError error = null)
    {
        // Both strings are turned into UTF-8 bytes, so a null string throws here before the SDK is
        // called.
        var bytesPublic = Encoding.UTF8.GetBytes(sPublicData);
        var bytesPrivate = Encoding.UTF8.GetBytes(sPrivateData);

        // Writes score and experience to the leaderboard keyed "DEFAULT". On success it reloads
        // game user info so the locally held copy follows the server.
        KakaoNativeExtension.Instance.updateResult(Leaderboard.DEFAULT.ToString(), nScore, nExp, bytesPublic, bytesPrivate,
        complete += () =>
        {
            Debug.Log("onUpdateResultComplete");
            LoadLeaderboardGameUserInfo();
        },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }
    public void UseHeart(int heartCount = 1, delegateUseHeartComplete complete = null, delegateUseHeartError error = null)
    {
        // The count is passed through unchanged, with a default of 1; success reloads game user
        // info.
        KakaoNativeExtension.Instance.useHeart(heartCount,
            complete += () =>
            {
                Debug.Log("onUseHeartComplete");
                LoadLeaderboardGameUserInfo();
            },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }
    public void UpdateResult(int nScore, int nExp, string sPublicData, string sPrivateData, delegateUpdateResultComplete complete = null, delegateUpdateResultError error = null)
    {
        var bytesPublic = Encoding.UTF8.GetBytes(sPublicData);
        var bytesPrivate = Encoding.UTF8.GetBytes(sPrivateData);

        // Same call, arguments and handlers as UpdateUser, so the two methods behave identically.
        KakaoNativeExtension.Instance.updateResult(Leaderboard.DEFAULT.ToString(), nScore, nExp, bytesPublic, bytesPrivate,
        complete += () =>
        {
            Debug.Log("onUpdateResultComplete");
            LoadLeaderboardGameUserInfo();
        },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }
    public void UpdateMultipleResult(Leaderboard leaderboard, int score, string sPublicData, string sPrivateData, delegateUpdateMultipleResultsComplete complete = null, delegateUpdateMultipleResultsError error = null)
    {
        var leaderboards = new Dictionary<string, int>();
        // Only one leaderboard entry is sent per call, keyed by the enum name. For example,
        // (Area000_2, 1200) sends {"Area000_2": 1200}.
        leaderboards.Add(leaderboard.ToString(), score);

        var bytesPublic = Encoding.UTF8.GetBytes(sPublicData);
        var bytesPrivate = Encoding.UTF8.GetBytes(sPrivateData);

        // The second argument is fixed at 0, unlike UpdateResult, which passes nExp.
        KakaoNativeExtension.Instance.updateMultipleResults(leaderboards, 0, bytesPublic, bytesPrivate,
            complete += () =>
            {
                Debug.Log("onUpdateMultipleResultComplete");
                LoadLeaderboardGameUserInfo();
            },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }
    public void LoadLeaderboard(Leaderboard name, delegateLoadLeaderboardComplete complete = null, delegateLoadLeaderboardError error = null)
    {
        // Success only logs, so the caller's complete delegate, which runs first, must read the
        // results.
        KakaoNativeExtension.Instance.loadLeaderboard(name.ToString(),
            complete += () =>
            {
                Debug.Log("onLoadLeaderboardComplete");
            },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }
    public void LoadLeaderboardFriend(delegateLoadGameFriendsComplete complete = null, delegateLoadGameFriendsError error = null)
    {
        // GetKakaoUserInfo passes its final step here, so the KakaoGameFriends counts are logged
        // only after this load completes.
        KakaoNativeExtension.Instance.loadGameFriends(complete += () =>
        {
            Debug.Log("onLoadGameFriendsComplete");
        },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }

    public void SendHeart(KakaoGameFriends.LeaderboardFriend leaderboardFriend, string sPublicData, string sTalkMessage, string sGameMessage, delegateSendGameMessageComplete complete = null, delegateSendGameMessageError error = null)
    {
        var bytesPublic = Encoding.UTF8.GetBytes(sPublicData);

        // The talk and game messages pass through as given, and sPublicData travels as UTF-8
        // bytes; the 0 and null arguments are fixed. Success shows a native alert after the
        // caller's handler.
        KakaoNativeExtension.Instance.sendGameMessage(leaderboardFriend.userid, sTalkMessage, sGameMessage, 0, null, bytesPublic,
            complete += () =>
            {
                KakaoNativeExtension.Instance.ShowAlertMessage("Succeed SendGameMessage");
            },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }

    public void SendHeart(string leaderboardFriend, string sPublicData, string sTalkMessage, string sGameMessage, delegateSendGameMessageComplete complete = null, delegateSendGameMessageError error = null)
    {
        var bytesPublic = Encoding.UTF8.GetBytes(sPublicData);

        // Same as the overload above, but takes the recipient's user id directly as a string.
        KakaoNativeExtension.Instance.sendGameMessage(leaderboardFriend, sTalkMessage, sGameMessage, 0, null, bytesPublic,
            complete += () =>
            {
                KakaoNativeExtension.Instance.ShowAlertMessage("Succeed SendGameMessage");
            },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }

    public void SendLeaderboardInviteMessage(KakaoGameFriends.KakaotalkFriend kakaotalkFriend, string sMessage, delegateSendInviteGameMessageComplete complete = null, delegateSendInviteGameMessageError error = null)
    {
        // The third argument is always null; success shows a native alert and errors show the
        // leaderboard popup.
        KakaoNativeExtension.Instance.sendInviteGameMessage(kakaotalkFriend.userid, sMessage, null,
            complete += () =>
            {
                KakaoNativeExtension.Instance.ShowAlertMessage("Succeed SendInviteGameMessage");
            },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }

    public void LoadGetHeartList(delegateLoadGameMessagesComplete complete = null, delegateLoadGameMessagesError error = null)
    {
        // Success only logs, so the caller's complete delegate must handle the loaded messages.
        KakaoNativeExtension.Instance.loadGameMessages(complete += () =>
        {
            Debug.Log("onLoadGameMessagesComplete");
        },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }

    public void AcceptAllHeart(delegateAcceptAllGameMessagesComplete complete = null, delegateAcceptAllGameMessagesError error = null)
    {
        // After accepting, it reloads game user info and the message list. Both reloads start at
        // once without waiting for each other.
        KakaoNativeExtension.Instance.acceptAllGameMessages(complete += () =>
        {
            Debug.Log("onAcceptAllGameMessagesComplete");
            LoadLeaderboardGameUserInfo();
            LoadGetHeartList();
        },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }

    public void BlockUnBlockMessage(delegateBlockMessageComplete complete = null, delegateBlockMessageError error = null)
    {
        // Toggle: the request asks for the opposite of KakaoLocalUser.messageBlocked, so false
        // sends true. The alert reads KakaoGameUserInfo.message_blocked instead, showing whatever
        // that object holds when the callback runs.
        KakaoNativeExtension.Instance.blockMessage(!KakaoLocalUser.Instance.messageBlocked,
            complete += () =>
            {
                Debug.Log("onBlockMessageComplete");
                KakaoNativeExtension.Instance.ShowAlertMessage("onBlockMessageComplete- current state : " + KakaoGameUserInfo.Instance.message_blocked);
            },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }

    public void DeleteLeaderboardUserInfo(delegateDeleteUserComplete complete = null, delegateDeleteUserError error = null)
    {
        // After deletion succeeds, it reloads game user info so local data reflects the removed
        // record.
        KakaoNativeExtension.Instance.deleteUser(
            complete += () =>
            {
                Debug.Log("onDeleteUserInfoComplete");
                LoadLeaderboardGameUserInfo();
            },
            error += (status, message) =>
            {
                ShowLeaderboardErrorMessage(status, message);
            }
        );
    }
    #endregion

    ////////////////////////////////////////////////////////////////////////////////////// private 영역.


    // 로그인 창으로 이동 여부..
    private void onAuthorized(bool _authorized)
    {
        // An authorized user goes straight to the user-info fetch without the login button.
        // Otherwise, if the login scene has finished loading, the Clause form opens at once; if
        // not, only m_bKakaoBtnActive is set, so the choice is recorded rather than acted on now.
        // The current scene must be a LoginSceneControl.
        if (_authorized == true)
        {
            //로그인 창으로 넘어갈지 결정.
            GetKakaoUserInfo();
        }
        else
        {
            LoginSceneControl LobbyScene = GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl;
            if (LobbyScene.m_bLoadFinished)
                LobbyScene.OpenForm(BaseSceneControl.FormName.Clause, false);
            else
                LobbyScene.m_bKakaoBtnActive = true;
        }
    }

    private System.Collections.IEnumerator CaptureThenSend(string capturefile, string capturePath, Action send)
    {
        // Deletes any earlier file first so the existence check cannot pass on a stale screenshot.
        // realtimeSinceStartup ignores Time.timeScale, so the wait holds even while the game is
        // paused.
        if (System.IO.File.Exists(capturePath)) { System.IO.File.Delete(capturePath); }
        Application.CaptureScreenshot(capturefile);
        // A capture that never lands still sends after 5 s, so the SDK's error callback runs.
        float limit = Time.realtimeSinceStartup + 5f;
        while (!System.IO.File.Exists(capturePath) && Time.realtimeSinceStartup < limit) { yield return null; }
        // One more frame passes after the file appears, or after the limit, before send runs.
        yield return null;
        send();
    }

    private void onTokens(string accessToken, string refreshToken)
    {
        // Hands both tokens back to the SDK's cache; this is the token callback registered in
        // Init.
        KakaoNativeExtension.Instance.updateTokenCache(accessToken, refreshToken);
    }

    private void showAlertErrorMessage(string code, string message)
    {
        // The code string must parse as an int, or int.Parse throws; "0" returns without a popup.
        // Codes -10, -11, -13, -451 and -9798 attach Application.Quit to the OK button, so
        // dismissing them closes the app. -400 and -500 show the SDK's own message, and -1000 only
        // logs.
        if (int.Parse(code) == 0) { return; }

        Form_MessageBox Dialog = null;

        switch (int.Parse(code))
        {
            case -10:
                Dialog = MIPopup.Show_MessageBox("카카오 계정 정보를 찾을 수 없습니다.");
                Dialog.Button_OK.ButtonClicked += (o, e) => { Application.Quit(); };
                break;
            case -11:
                Dialog = MIPopup.Show_MessageBox("탈퇴한 사용자입니다.");
                Dialog.Button_OK.ButtonClicked += (o, e) => { Application.Quit(); };
                break;
            case -12:
                Dialog = MIPopup.Show_MessageBox("잘못된 정보가 입력되었습니다.");
                break;
            case -13:
                Dialog = MIPopup.Show_MessageBox("틍록되지 않은 사용자입니다.");
                Dialog.Button_OK.ButtonClicked += (o, e) => { Application.Quit(); };
                break;
            case -14:
                Dialog = MIPopup.Show_MessageBox("메시지를 차단한 사용자입니다.");
                break;
            case -15:
                Dialog = MIPopup.Show_MessageBox("채팅방 정보를 찾을 수 없습니다.");
                break;
            case -16:
                Dialog = MIPopup.Show_MessageBox("메시지를 차단한 사용자입니다.");
                break;
            case -17:
                Dialog = MIPopup.Show_MessageBox("메시지를 차단한 사용자입니다.");
                break;
            case -31:
                Dialog = MIPopup.Show_MessageBox("이미 초대한 사용자입니다.");
                break;
            case -32:
                Dialog = MIPopup.Show_MessageBox("일일 초대 가능 수를 초과하였습니다.");
                break;
            case -100:
                Dialog = MIPopup.Show_MessageBox("해당 권한이 없습니다.");
                break;
            case -200:
                Dialog = MIPopup.Show_MessageBox("푸시메시지 정보가 올바르지 않습니다.");
                break;
            case -400:
                Dialog = MIPopup.Show_MessageBox(message);
                break;
            case -451:
                Dialog = MIPopup.Show_MessageBox("이용 불가능한 연령 입니다.");
                Dialog.Button_OK.ButtonClicked += (o, e) => { Application.Quit(); };
                break;
            case -500:
                Dialog = MIPopup.Show_MessageBox(message);
                break;
            case -1000:
                Debug.LogError("Access Token NotAuthrized");
                break;
            case -9798:
                Dialog = MIPopup.Show_MessageBox("카카오 서버가 점검 중입니다.");
                Dialog.Button_OK.ButtonClicked += (o, e) => { Application.Quit(); };
                break;
            default:
                // Message and code are joined with no separator; for example, "Fail" and "-7" give
                // "Fail-7".
                Dialog = MIPopup.Show_MessageBox(message + code);
                break;

        }
    }

    #region 리더보드
    private void ShowLeaderboardErrorMessage(string code, string message)
    {
        // Every error is logged first, including code 0, which then returns without a popup. Known
        // codes get a fixed message titled "NOTICE". Anything else shows the message and code
        // joined by "/" under "SORRY", so "Fail" and "-7" give "Fail/-7". A non-numeric code makes
        // int.Parse throw.
        Debug.LogError("Kakao Sdk Error : " + code + " // " + message);
        if (int.Parse(code) == 0) { return; }

        Form_MessageBox Dialog = null;

        switch (int.Parse(code))
        {
            case -18:
                Dialog = MIPopup.Show_MessageBox("보유 하트 수 정보가 불일치 합니다.", "NOTICE");
                break;
            case -31:
                Dialog = MIPopup.Show_MessageBox("이미 초대한 유저입니다.", "NOTICE");
                break;
            case -32:
                Dialog = MIPopup.Show_MessageBox("최대 하트 보유 갯수를 초과하였습니다.", "NOTICE");
                break;
            case -41:
                Dialog = MIPopup.Show_MessageBox("점수 갱신 오류", "NOTICE");
                break;
            case -42:
                Dialog = MIPopup.Show_MessageBox("하트가 부족합니다.", "NOTICE");
                break;
            default:
                Dialog = MIPopup.Show_MessageBox(message + "/" + code, "SORRY");
                break;
        }
    }
    #endregion
}

// Stand-in for the Kakao social SDK: a signed-out sign-in/friends/leaderboard service that answers every call at once with empty data.
using System;
using System.Collections.Generic;
using KakaoResponseHandler;

namespace KakaoResponseHandler
{
    public delegate void delegateInitComplete();
    public delegate void delegateLoginComplete();
    public delegate void delegateLoginError(string status, string message);
    public delegate void delegateLocalUserComplete();
    public delegate void delegateLocalUserError(string status, string message);
    public delegate void delegateFriendsComplete();
    public delegate void delegateFriendsError(string status, string message);
    public delegate void delegateLogoutComplete();
    public delegate void delegateLogoutError(string status, string message);
    public delegate void delegateUnregisterComplete();
    public delegate void delegateUnregisterError(string status, string message);
    public delegate void delegateSendMessageComplete();
    public delegate void delegateSendMessageError(string status, string message);
    public delegate void delegateSendImageMessageComplete();
    public delegate void delegateSendImageMessageError(string status, string message);
    public delegate void delegateSendInviteImageMessageComplete();
    public delegate void delegateSendInviteImageMessageError(string status, string message);
    public delegate void delegatePostStoryComplete();
    public delegate void delegatePostStoryError(string status, string message);
    public delegate void delegateLoadGameInfoComplete();
    public delegate void delegateLoadGameInfoError(string status, string message);
    public delegate void delegateLoadGameUserInfoComplete();
    public delegate void delegateLoadGameUserInfoError(string status, string message);
    public delegate void delegateUpdateResultComplete();
    public delegate void delegateUpdateResultError(string status, string message);
    public delegate void delegateUseHeartComplete();
    public delegate void delegateUseHeartError(string status, string message);
    public delegate void delegateUpdateMultipleResultsComplete();
    public delegate void delegateUpdateMultipleResultsError(string status, string message);
    public delegate void delegateLoadLeaderboardComplete();
    public delegate void delegateLoadLeaderboardError(string status, string message);
    public delegate void delegateLoadGameFriendsComplete();
    public delegate void delegateLoadGameFriendsError(string status, string message);
    public delegate void delegateSendGameMessageComplete();
    public delegate void delegateSendGameMessageError(string status, string message);
    public delegate void delegateSendInviteGameMessageComplete();
    public delegate void delegateSendInviteGameMessageError(string status, string message);
    public delegate void delegateLoadGameMessagesComplete();
    public delegate void delegateLoadGameMessagesError(string status, string message);
    public delegate void delegateAcceptAllGameMessagesComplete();
    public delegate void delegateAcceptAllGameMessagesError(string status, string message);
    public delegate void delegateBlockMessageComplete();
    public delegate void delegateBlockMessageError(string status, string message);
    public delegate void delegateDeleteUserComplete();
    public delegate void delegateDeleteUserError(string status, string message);
}

/// <summary>The SDK entry point. Every request succeeds at once; nothing is sent anywhere.</summary>
public class KakaoNativeExtension
{
    public static KakaoNativeExtension Instance { get; } = new KakaoNativeExtension();

    /// <summary>
    /// Each completion callback runs synchronously inside the call, before it returns, while the
    /// real SDK answers later from native code. The error callbacks, and Init's tokens callback,
    /// are never invoked here.
    /// </summary>
    public void Init(delegateInitComplete complete, Action<string, string> tokens) => complete?.Invoke();
    /// <summary>No stored session: always answers not authorized.</summary>
    public void Authorized(Action<bool> authorized) => authorized?.Invoke(false);
    public void Login(delegateLoginComplete complete, delegateLoginError error) => complete?.Invoke();
    public void LocalUser(delegateLocalUserComplete complete, delegateLocalUserError error) => complete?.Invoke();
    public void Friends(delegateFriendsComplete complete, delegateFriendsError error) => complete?.Invoke();
    public void Logout(delegateLogoutComplete complete, delegateLogoutError error) => complete?.Invoke();
    public void Unregister(delegateUnregisterComplete complete, delegateUnregisterError error) => complete?.Invoke();
    public void SendMessage(string message, string receiverUserId, string execParam,
        delegateSendMessageComplete complete, delegateSendMessageError error) => complete?.Invoke();
    public void SendImageMessage(string templateId, string receiverUserId, string imagePath, string execParam, Dictionary<string, string> metaInfo,
        delegateSendImageMessageComplete complete, delegateSendImageMessageError error) => complete?.Invoke();
    public void SendInviteImageMessage(string templateId, string receiverUserId, string execParam, Dictionary<string, string> metaInfo,
        delegateSendInviteImageMessageComplete complete, delegateSendInviteImageMessageError error) => complete?.Invoke();
    public void PostToKakaoStory(string message, string imagePath, string execParam,
        delegatePostStoryComplete complete, delegatePostStoryError error) => complete?.Invoke();
    /// <summary>The native alert box; there is no device here, so nothing is shown.</summary>
    public void ShowAlertMessage(string message) { }
    public void loadGameInfo(delegateLoadGameInfoComplete complete, delegateLoadGameInfoError error) => complete?.Invoke();
    public void loadGameUserInfo(delegateLoadGameUserInfoComplete complete, delegateLoadGameUserInfoError error) => complete?.Invoke();
    public void updateResult(string leaderboardKey, int score, int exp, byte[] publicData, byte[] privateData,
        delegateUpdateResultComplete complete, delegateUpdateResultError error) => complete?.Invoke();
    public void useHeart(int count, delegateUseHeartComplete complete, delegateUseHeartError error) => complete?.Invoke();
    public void updateMultipleResults(Dictionary<string, int> scores, int exp, byte[] publicData, byte[] privateData,
        delegateUpdateMultipleResultsComplete complete, delegateUpdateMultipleResultsError error) => complete?.Invoke();
    public void loadLeaderboard(string leaderboardKey, delegateLoadLeaderboardComplete complete, delegateLoadLeaderboardError error) => complete?.Invoke();
    public void loadGameFriends(delegateLoadGameFriendsComplete complete, delegateLoadGameFriendsError error) => complete?.Invoke();
    public void sendGameMessage(string receiverId, string talkMessage, string gameMessage, int heart, Dictionary<string, string> metaInfo, byte[] data,
        delegateSendGameMessageComplete complete, delegateSendGameMessageError error) => complete?.Invoke();
    public void sendInviteGameMessage(string receiverId, string message, Dictionary<string, string> metaInfo,
        delegateSendInviteGameMessageComplete complete, delegateSendInviteGameMessageError error) => complete?.Invoke();
    public void loadGameMessages(delegateLoadGameMessagesComplete complete, delegateLoadGameMessagesError error) => complete?.Invoke();
    public void acceptAllGameMessages(delegateAcceptAllGameMessagesComplete complete, delegateAcceptAllGameMessagesError error) => complete?.Invoke();
    public void blockMessage(bool block, delegateBlockMessageComplete complete, delegateBlockMessageError error) => complete?.Invoke();
    public void deleteUser(delegateDeleteUserComplete complete, delegateDeleteUserError error) => complete?.Invoke();
    /// <summary>
    /// Both tokens are dropped, so a later Authorized call still answers false.
    /// </summary>
    public void updateTokenCache(string accessToken, string refreshToken) { }
}

/// <summary>The signed-in user: blank.</summary>
public class KakaoLocalUser
{
    public static KakaoLocalUser Instance { get; } = new KakaoLocalUser();
    public string userId = "";
    public string nickName = "";
    public bool messageBlocked;
}

/// <summary>The user's game (leaderboard) record: blank.</summary>
public class KakaoGameUserInfo
{
    public static KakaoGameUserInfo Instance { get; } = new KakaoGameUserInfo();
    public string nickname = "";
    public bool message_blocked;
}

/// <summary>Friend lists: both empty.</summary>
public class KakaoGameFriends
{
    public static KakaoGameFriends Instance { get; } = new KakaoGameFriends();
    public Dictionary<string, LeaderboardFriend> leaderboardFriends = new Dictionary<string, LeaderboardFriend>();
    public Dictionary<string, KakaotalkFriend> kakaotalkFriends = new Dictionary<string, KakaotalkFriend>();

    public class LeaderboardFriend
    {
        public string userid, nickname, profileImageUrl;
    }

    public class KakaotalkFriend
    {
        public string userid, nickname, profileImageUrl;
        public bool supportedDevice;
    }
}

public class KakaoFriends
{
    public class Friend
    {
        public string userid;
    }
}

/*
 * Names for Kakao platform actions (login, friends, messaging, leaderboards, game messages) and
 * message kinds; Unknown is the zero value of both, so default fields read as Unknown.
 */
using UnityEngine;

public enum KakaoAction
{
	Unknown,
	Init,
	Authorized,
	Login,
	LoginWebview,
	LocalUser,
	Friends,
	SendMessage,
	SendImageMessage,
	SendInviteImageMessage,
	PostToKakaoStory,
	Logout,
	Unregister,
	Token,
	ShowAlertMessage,
	Test,
	LoadGameInfo,
	LoadGameUserInfo,
	UpdateUser,
	UseHeart,
	UpdateResult,
	UpdateMultipleResults,
	LoadLeaderboard,
	BlockMessage,
	SendGameMessage,
	SendInviteGameMessage,
	LoadGameFriends,
	LoadGameMessages,
	AcceptGameMessage,
	AcceptAllGameMessages,
	DeleteUser
}

public enum KakaoMessageType
{
	Unknown,
	Message,
	ImageMessage,
	GameMessage
}

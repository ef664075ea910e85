/*
 * Plain gift data: a stage holds separate block and result gifts, each with a type and
 * string-keyed prizes.
 */
using System.Collections.Generic;
using UnityEngine;

public enum EGiftType
{
	Present,
	Sale,
	/// <summary>
	/// Normal shares Present's value, so the two compare equal.
	/// </summary>
	Normal = Present
}

public struct GiftInfo
{
    public bool bAppear;
    public EGiftType eType;
    public Dictionary<string, GiftPrizeInfo> prizeDic;
}

public struct GiftPrizeInfo
{
    public string sCode;
    public string sType;
    public int iNum;
}

public struct StageGiftInfo
{
    public int iArea;
    public GiftInfo blockGift;
    public GiftInfo resultGift;   
}

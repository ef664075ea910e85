/*
 * Callback shapes delivering parsed data as a string, dictionary or list with the raw data, plus
 * recipe item roles.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void eventFunction(string s, string oriData);
public delegate void eventFunctionDictionary(Dictionary<string,string> dic, string oriData);
public delegate void eventFunctionList(List<string> list, string oriData);

public enum eRecipeItemType
{
	IngredientItem, 
	ResultItem
}

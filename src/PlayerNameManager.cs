/*
 * Builds random player names by joining one random surname and one random last name, with no
 * separator, from the lists NameConfig loads; Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerNameManager : Singleton<PlayerNameManager> {

	private List<string> m_sSurNameList = new List<string>();
	private List<string> m_sLastNameList = new List<string>();
	public string m_sPlayerName;
	private NameConfig m_cNameConfig;

	public PlayerNameManager() {
	}
	
	public void Init() {
		m_cNameConfig = new NameConfig();
		m_sSurNameList = m_cNameConfig.SurNameList;
		m_sLastNameList = m_cNameConfig.LastNameList;
	}

	/// <summary>
	/// Integer Random.Range excludes the maximum, so indexes stay in range, but an empty list gives
	/// 0 and indexing throws.
	/// </summary>
	public string GetRandomName() {
		int rand1 = Random.Range(0, m_sSurNameList.Count);
		int rand2 = Random.Range(0, m_sLastNameList.Count);

		string str1 = m_sSurNameList[rand1];
		string str2 = m_sLastNameList[rand2];
		m_sPlayerName = str1 + str2;

		return m_sPlayerName; 
	}

	public string PlayerName {
		get {
			return m_sPlayerName;
		}
	}
	
}

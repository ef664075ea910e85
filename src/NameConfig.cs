/*
 * Loads surname and last-name candidates from the TB_NameConfig XML resource at construction: each
 * top-level element's tag picks the list, and each child's text is split on semicolons into
 * entries.
 */
using UnityEngine;
using Mono.Xml;
using System.Security;
using System.Collections.Generic;

public class NameConfig  {

	private List<string> surNameList = new List<string>();
	private List<string> lastNameList = new List<string>();

	public NameConfig() {
		Init();
	}
	
	private void Init() {

        var sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_NameConfig").ToString());
        var se = sp.ToXml();

		foreach(SecurityElement sec in se.Children) {
			//대분류
			foreach(SecurityElement childSec in sec.Children) {
				//실제 데이터 넣기
				ParseName(sec.Tag, childSec.Text);
			}
		}
	}
	
	/// <summary>
	/// Tags other than SurName and LastName are dropped; Split keeps empty segments, so "A;;B" adds
	/// three entries, one of them empty.
	/// </summary>
	private void ParseName(string sNameType, string sValue) {
		
		string[] iValue = sValue.Split(";"[0]);
		
		foreach(string unitStr in iValue) {
			if(sNameType.Equals("SurName")) {
				surNameList.Add(unitStr);
			}else if(sNameType.Equals("LastName")) {
				lastNameList.Add(unitStr);
			}
		}
	}

	public List<string> SurNameList {
		get {
			return surNameList;
		}
	}

	public List<string> LastNameList {
		get {
			return lastNameList;
		}
	}
}

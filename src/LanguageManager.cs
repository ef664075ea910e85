/*
 * Loads localized text from an XML text asset into a dictionary and returns strings for the
 * language chosen by lanType. Awake registers the component in GameDataManager and keeps it across
 * scene loads. Start then parses the asset and turns lanType into an index. XMLGetText maps that
 * index to a language tag and looks up the message by key, showing a popup when the language or
 * the key is unknown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LanguageManager : MonoBehaviour
{
    public enum LanguageType
    {
        KOREA,
        CHINE,
        ENGLISH,
        JAPAN,
    }

    /// <summary>
    /// Holds an index from 0 to 3, set by SetLanguage. It defaults to 0, so GetLanguage returns KOR
    /// until SetLanguage runs.
    /// </summary>
    private int m_nLanguageType;

    public LanguageType lanType = LanguageType.KOREA;

    public List<UnityEngine.Font> fontList = new List<UnityEngine.Font>();
    public Dictionary<string, List<gClass.ListString>> m_dicLanguageList = new Dictionary<string, List<gClass.ListString>>();
    public TextAsset m_tAsset;
    public System.IO.StreamReader m_tReader;

    public void Awake()
    {
        GameDataManager.Instance.m_LanguageControl = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// XMLLoad runs once here; a second call would add the same keys again, and Dictionary.Add
    /// throws on a duplicate key.
    /// </summary>
    public void Start()
    {
        XMLLoad();
        SetLanguage();
    }

    public void SetLanguage()
    {
        switch (lanType)
        {
            case LanguageType.KOREA:
                m_nLanguageType = 0;
                break;

            case LanguageType.CHINE:
                m_nLanguageType = 1;
                break;

            case LanguageType.ENGLISH:
                m_nLanguageType = 2;
                break;
            case LanguageType.JAPAN:
                m_nLanguageType = 3;
                break;
        }
    }

    /// <summary>
    /// Turns the index back into the tag used as the child element name in the XML. An index
    /// outside 0 to 3 yields "Null", which XMLGetText treats as having no language.
    /// </summary>
    public string GetLanguage()
    {
        switch (m_nLanguageType)
        {
            case 0:
                return "KOR";
            case 1:
                return "CHI";
            case 2:
                return "ENG";
            case 3:
                return "JAP";
            default:
                return "Null";
        }
    }

    /// <summary>
    /// Only the one listed key returns a value, and it is the same placeholder for every language
    /// index; any other key returns "Null".
    /// </summary>
    public string NotHaveXMLLoad(string str)
    {
        string strText = string.Empty;

        switch (str)
        {
            case "안녕":
                switch (m_nLanguageType)
                {
                    case 0:
                        strText = "NotData";
                        break;
                    case 1:
                        strText = "NotData";
                        break;
                    case 2:
                        strText = "NotData";
                        break;
                    case 3:
                        strText = "NotData";
                        break;
                }
                break;
            default: strText = "Null"; break;
        }

        return strText;
    }

    /// <summary>
    /// Expects a root whose children are message elements. Each child's tag becomes the dictionary
    /// key, and that child's own children become pairs of language tag and text; for example, a
    /// message with KOR and ENG children gives a two-entry list.
    /// </summary>
    public void XMLLoad()
    {
        Mono.Xml.SecurityParser securityParser = new Mono.Xml.SecurityParser();

        securityParser.LoadXml(m_tAsset.ToString());

        System.Security.SecurityElement xml = securityParser.ToXml();

        foreach (System.Security.SecurityElement xmlChilde in xml.Children)
        {
            List<gClass.ListString> text = new List<gClass.ListString>();

            foreach (System.Security.SecurityElement msg in xmlChilde.Children)
            {
                gClass.ListString ListString = new gClass.ListString();
                ListString.m_strKey = msg.Tag;
                ListString.m_strValue = msg.Text;

                text.Add(ListString);
            }
            m_dicLanguageList.Add(xmlChilde.Tag, text);
        }
    }

    /// <summary>
    /// With lanType ENGLISH, the tag is ENG, so the entry under strMessageNo whose key is ENG
    /// supplies the text. For an unknown key or language, it shows a popup whose text is itself
    /// fetched through this method and returns a fixed English string.
    /// </summary>
    public string XMLGetText(string strMessageNo)
    {
        string strText = string.Empty;
        string strLanguage = GetLanguage();

        if (strLanguage != "Null")
        {
            if (m_dicLanguageList.ContainsKey(strMessageNo))
            {
                List<gClass.ListString> Text = m_dicLanguageList[strMessageNo];
                strText = Text.Find(i => i.m_strKey == strLanguage).m_strValue;

                // Turns the literal backslash sequences stored in the XML into a real line break.
                strText = strText.Replace(@"\r\n", "\r\n");
            }
            else
            {
                Debug.LogError("strMessageNo ::: " + strMessageNo);
                MIPopup.Show_MessageBox(XMLGetText("CodeNotFound"), "Notice", true, 0, string.Empty, false);
				strText = "Code Not Found";
            }
        }
        else
        {
            MIPopup.Show_MessageBox(XMLGetText("Language_Err1"), "Notice", true, 0, string.Empty, false);
            strText = "Language Null";
        }
        return strText;
    }

    /// <summary>
    /// Editor-only shortcut: pressing A sets game money and cash money to 0 and hearts to 5, then
    /// saves the user table.
    /// </summary>
    void Update()
	{
		if (Application.isEditor == true)
		{            
			if (Input.GetKeyDown(KeyCode.A))
			{
                MonoSingleton<SLDatabase>.Instance.tbUser.SetValue<int>("iGameMoney", 0);
                MonoSingleton<SLDatabase>.Instance.tbUser.SetValue<int>("iCashMoney", 0);
                MonoSingleton<SLDatabase>.Instance.tbUser.SetValue<int>("iHeart", 5);
                MonoSingleton<SLDatabase>.Instance.tbUser.Save();
            }
        }        
	}
}

/*
 * Turns the click and press messages this object receives into ButtonClicked and ButtonPressed
 * events, and decides which clicks get through. Awake adds a ButtonClicked handler that starts the
 * one-second Delay coroutine, so after each click m_bClickedDelay blocks new clicks until the
 * coroutine ends or the object is disabled. A raised click also clears ClickFinished, and no
 * further click is raised until a receiver calls ClickFinish. OnPress keeps the attached
 * UIPlaySound in line with the EffectSound player preference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MIButton : MIControl
{
    /// <summary>
    /// Cleared when a click is raised and set again only by ClickFinish, so a receiver that never
    /// calls ClickFinish leaves the button unable to click.
    /// </summary>
    bool ClickFinished = true;
    private UIPlaySound m_btnSound = null;
  
    public bool m_bDelayFlag = true;
    /// <summary>
    /// True during the one second after a click. OnClick checks it and OnDisable clears it.
    /// </summary>
    bool m_bClickedDelay;
   
    private Transform m_transform;
    /// <summary>
    /// Looks up the Transform on first access and caches it.
    /// </summary>
    public Transform transform
    {
        get
        {
            if (m_transform == null)
            {
                m_transform = base.gameObject.GetComponent<Transform>();
            }

            return m_transform;
        }
    }

    public void Awake()
    {
        
        m_btnSound = gameObject.GetComponent<UIPlaySound>();      
        // A default sound is filled in only when the component has no clip, so a clip set on the
        // object is kept.
        if (m_btnSound != null && m_btnSound.audioClip == null)
        {
            m_btnSound.audioClip = GameDataManager.Instance.m_cSoundControl.GetAudioSource(SoundControl.PlayAudioName.SFX_1);
        }  
        ButtonClicked += (PritaDor.ButtonClickEventArgs ev, object ob) =>
         {
             if (m_bDelayFlag)
             {
                 // StartCoroutine cannot run on an inactive object, so the handler checks activity
                 // and enabled state before starting the cooldown.
                 if (gameObject.activeInHierarchy && gameObject.activeSelf && this.enabled)
                 {
                     StartCoroutine("Delay");
                 }
             }            
         };
    }
    IEnumerator Delay()
    {
        m_bClickedDelay = true;

        yield return new WaitForSeconds(1);

        m_bClickedDelay = false;
    }
    public void ClickFinish()
    {
        // The click receiver calls this when its work is done, which lets OnClick raise clicks
        // again.
        ClickFinished = true;
    }
    public void OnClick()
    {
        if (this.ButtonClicked != null)
        {
            // A click is raised only when the last one has finished, the cooldown is over, and
            // both the global character-move flag and the form-animation flag are false. Any other
            // click is dropped without notice.
            if (ClickFinished && !m_bClickedDelay && false == GameDataManager.Instance.m_bMoveCharacter && !GameDataManager.Instance.m_bFormAniState)
            {
                // The flag is cleared before the handlers run, so clicks that arrive while they
                // run are blocked too.
                ClickFinished = false;
                ButtonClicked.Invoke(new PritaDor.ButtonClickEventArgs(this, this.gameObject.name), this);
            }
        }
    }

    public void OnPress()
    {
        // Press events ignore ClickFinished and the cooldown and check only the character-move
        // flag.
        if (this.ButtonPressed != null && false == GameDataManager.Instance.m_bMoveCharacter)
        {
            ButtonPressed.Invoke(new PritaDor.ButtonClickEventArgs(this, this.gameObject.name), this);
        }
        if (this.m_btnSound != null)
        {
            // An EffectSound value of 0 enables the press sound at full volume, and that is also
            // what GetInt returns when the key is missing. Any other value mutes and disables the
            // sound. Each branch acts only when the component is in the opposite state.
            if (PlayerPrefs.GetInt("EffectSound").Equals(0) && !m_btnSound.enabled)
            {
                m_btnSound.volume = 1.0f;
                m_btnSound.enabled = true;
            }
            else if (!PlayerPrefs.GetInt("EffectSound").Equals(0) && m_btnSound.enabled)
            {
                m_btnSound.volume = 0.0f;
                m_btnSound.enabled = false;
            }
        }
    }

    public UISprite[] GetButtonImages()
    {
        return this.gameObject.GetComponentsInChildren<UISprite>();        
    }
    public List<UISprite> GetButtonImages(string objName)
    {
        // Searches this object and its active children. The sprite object name must match exactly,
        // and an empty list is returned when none match.
        UISprite[] arrSprite = this.gameObject.GetComponentsInChildren<UISprite>();

        List<UISprite> listSprite = new List<UISprite>();

        for (int i = 0; i < arrSprite.Length; i++)
        {
            if(arrSprite[i].name.Equals(objName))
            {
                listSprite.Add(arrSprite[i]);
            }
        }

        return listSprite;
    }
    public UILabel GetLabel(string objName)
    {
        // FindChild takes a child path. If nothing is found, GetComponent is called on null and
        // throws.
        return this.transform.FindChild(objName).GetComponent<UILabel>();
    }

    public event PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs> ButtonClicked;

    public event PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs> ButtonPressed;

    public void ButtonEventClear()
    {
        // This removes every ButtonClicked subscriber, including the cooldown handler added in
        // Awake, so m_bDelayFlag has no effect afterwards. ButtonPressed subscribers are kept.
        this.ButtonClicked = null;
    }

    public void SetButtonAudioClip(SoundControl.PlayAudioName name)
    {
        // The component is fetched again here, so this also works when called before Awake.
        m_btnSound = gameObject.GetComponent<UIPlaySound>();
        if (this.m_btnSound != null)
        {
            m_btnSound.audioClip = GameDataManager.Instance.m_cSoundControl.GetAudioSource(name);
        }
    }
    public void OnDisable()
    {
        // Deactivating the object stops the Delay coroutine before it can clear the flag, so the
        // flag is cleared here to keep clicks from staying blocked.
        m_bClickedDelay = false;
    }
}

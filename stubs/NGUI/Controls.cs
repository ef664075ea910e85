// Stands in for NGUI's controls: UIToggle, UISlider, UIInput, UIButton, UIScrollView, UIPlaySound, UIEventListener.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mValue;

    // Every assignment stores first, then fires onChange; a handler may set the value again.
    public bool value
    {
        get { return mValue; }
        set { mValue = value; EventDelegate.Execute(onChange); }
    }

    // Sent by the click before the components after this one see it.
    void OnClick() { if (enabled) value = !mValue; }
}

public class UISlider : MonoBehaviour
{
    [SerializeField] float mValue;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public int characterLimit;
    [SerializeField] string mValue = "";

    // The text typed; shown in the label, cut to characterLimit when that is above 0.
    public string value
    {
        get { return mValue; }
        set
        {
            string s = value ?? "";
            if (characterLimit > 0 && s.Length > characterLimit) s = s.Substring(0, characterLimit);
            mValue = s;
            if (label != null) label.text = s;
        }
    }
}

public class UIButton : MonoBehaviour
{
    string mNormal;

    // Sets the background sprite: the UISprite on the button's object, else the one on its child "Background".
    public string normalSprite
    {
        get { return mNormal; }
        set
        {
            mNormal = value;
            UISprite[] own = GetComponents<UISprite>();   // looks without adding one
            UISprite sprite = own.Length > 0 ? own[0] : null;
            if (sprite == null)
            {
                Transform bg = transform.FindChild("Background");
                if (bg != null) sprite = bg.GetComponent<UISprite>();
            }
            if (sprite != null) sprite.spriteName = value;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    Vector3 mStart;
    bool mHasStart;

    void Awake() { Capture(); }

    void Capture()
    {
        if (mHasStart) return;
        mStart = transform.localPosition;
        mHasStart = true;
    }

    public void ResetPosition() { Capture(); transform.localPosition = mStart; }

    public void MoveRelative(Vector3 relative) { Capture(); transform.localPosition = transform.localPosition + relative; }
}

// Plays its clip on click while enabled. No sound output here: the play is only recorded.
public class UIPlaySound : MonoBehaviour
{
    public AudioClip audioClip;
    public float volume = 1f;
    AudioClip mPlayed;

    void OnClick()
    {
        if (enabled && audioClip != null && volume > 0f) mPlayed = audioClip;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}

// Stands in for NGUI's UISpriteAnimation (frame cycling on the UISprite beside it) and the Spin component.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    // Frame names come from a prefab's atlas; without one the list stays empty and the sprite keeps its name.
    [SerializeField] List<string> mFrames = new List<string>();
    [SerializeField] float mFPS = 30f;
    int mIndex;
    float mDelta;

    void Update()
    {
        if (mFrames.Count < 2 || mFPS <= 0f) return;
        mDelta += Time.deltaTime;
        float step = 1f / mFPS;
        if (mDelta < step) return;
        mDelta -= step;
        mIndex = (mIndex + 1) % mFrames.Count;
        Show();
    }

    void Show()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && mIndex < mFrames.Count) sprite.spriteName = mFrames[mIndex];
    }

    // Restarts from the first frame.
    public void Reset()
    {
        mIndex = 0;
        mDelta = 0f;
        if (mFrames.Count > 0) Show();
    }
}

// Turns its transform by rotationsPerSecond (turns per second about each axis) while enabled.
public class Spin : MonoBehaviour
{
    public Vector3 rotationsPerSecond;   // zero unless set, so a blank Spin stays still

    void Update()
    {
        transform.localRotation = transform.localRotation * Quaternion.Euler(rotationsPerSecond * (360f * Time.deltaTime));
    }
}

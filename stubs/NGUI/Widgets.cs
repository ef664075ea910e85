// Stands in for NGUI's widgets and panel: UIWidget, UILabel, UISprite, UITexture, UIAtlas and UIPanel (plain data holders, no drawing).
using UnityEngine;

// Abstract here: nothing makes a bare widget, and GetComponent<UIWidget>() then finds only a real label, sprite or texture.
public abstract class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public int depth;
    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;

    public int width { get { return mWidth; } }
    public int height { get { return mHeight; } }

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public void SetDimensions(int w, int h) { mWidth = w; mHeight = h; }

    // (left, bottom, right, top) of the widget rectangle around its pivot, in local pixels.
    public Vector4 drawingDimensions
    {
        get
        {
            int p = (int)pivot;
            float fx = (p % 3) * 0.5f;        // 0 left, 0.5 centre, 1 right
            float fy = 1f - (p / 3) * 0.5f;   // 1 top, 0.5 centre, 0 bottom
            float left = -fx * mWidth, bottom = -fy * mHeight;
            return new Vector4(left, bottom, left + mWidth, bottom + mHeight);
        }
    }

    // No atlas art, so a native size is unknown: the size stays as it is.
    public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    // Kept exactly as set (colour codes such as [FF0000]..[-] included; no wrapping).
    public string text = "";
    public Color effectColor = Color.black;
    public Color gradientBottom = Color.white;
    public int fontSize = 16;
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public UIAtlas atlas;
    [SerializeField] float mFill = 1f;

    public float fillAmount
    {
        get { return mFill; }
        set { mFill = Mathf.Clamp01(value); }
    }
}

public class UITexture : UIWidget
{
    Texture mTexture;   // not serialized: a texture comes only from code

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

// An opaque reference swapped into sprites; it holds no sprite data.
public class UIAtlas : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
    public enum RenderQueue { Automatic }

    public int depth;
    public int sortingOrder;
    public RenderQueue renderQueue = RenderQueue.Automatic;
    [SerializeField] float mAlpha = 1f;

    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}

// Small replacement for the NGUI plug-in: UILabel and UIFont, written from the project's callers. The label
// sizes itself to its printed text (NGUI's "resize freely"), measured with its true type font.
using System.Text.RegularExpressions;
using UnityEngine;

public class UIFont : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    // NGUI's encoding tags, which take no room: colours, [-], [b], [i], [u], [s], [sub], [sup], [c], [url=...].
    static Regex s_Markup = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?sub|/?sup|url=[^\]]*|/url)\]");

    // The project made the font fields public, so that ResourceManager can bind fonts without the setters.
    public Font mTrueTypeFont;
    public UIFont mFont;

    string mText = "";
    int mFontSize = 16;

    public string text { get { return mText; } set { mText = value ?? ""; ProcessText(); } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; ProcessText(); } }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set
        {
            if (mTrueTypeFont != value)
            {
                mTrueTypeFont = value;
                mFont = null;
                ProcessText();
            }
        }
    }

    public UIFont bitmapFont
    {
        get { return mFont; }
        set
        {
            if (mFont != value)
            {
                mFont = value;
                mTrueTypeFont = null;
            }
        }
    }

    void ProcessText()
    {
        if (mTrueTypeFont == null)
        {
            return;
        }
        string printed = s_Markup.Replace(mText, "");
        mTrueTypeFont.RequestCharactersInTexture(printed, mFontSize);
        string[] lines = printed.Split('\n');
        float widest = 0f;
        foreach (string line in lines)
        {
            float w = 0f;
            foreach (char c in line)
            {
                CharacterInfo info;
                if (mTrueTypeFont.GetCharacterInfo(c, out info, mFontSize))
                {
                    w += (float)info.width;
                }
            }
            widest = Mathf.Max(widest, w);
        }
        width = Mathf.RoundToInt(widest);
        height = lines.Length * mFontSize;
    }
}

/*
 * Builds a chat bubble from a string that mixes text with face codes written as {n} or #n. Setting
 * chattext returns the existing children to pools and resets the layout state. It then splits the
 * string into text and face pieces and creates one label or sprite for each piece, wrapping at
 * MaxLineWidth and recording each piece under its line number. Adjust then places the pieces line
 * by line and sizes the back sprite. Inline markup tags that are still open when a label wraps are
 * carried onto the next label through sSymbol.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIChatItem2 : MonoBehaviour
{

	public enum InfoType {Text,Face,NONE};
	private UIAtlas FaceAtlas;

	public UISprite back;
	public bool isRight = false;

	private struct RecordInfo
	{
		public InfoType type;
		public GameObject Go;
	}

	//elements per line
	Dictionary<int,List<RecordInfo>> line2LabOrFace;
	public int cellHeight=30;
	/// <summary>
	/// Pixels already used on the line being filled. Each wrap resets it to 0.
	/// </summary>
	private int currLineWidth 	= 0;
	public int MaxLineWidth 	= 540;
	public string FacePrefabPath= "Prefabs/UI/UIChatFace";
	public string LabelPrefabPath="Prefabs/UI/UIChatLabel";
	public int TextSize 		= 20;
	public string FaceAtlasPath	= "Atlases/main3";
	public Vector2 FaceSize 	= new Vector2(32,32);
	public int paddingBgTop		= 5;
	public int paddingBgButtom	= 5;
	public int paddingBgLeft	= 5;
	public int paddingBgRight	= 5;
	private bool needEndURL 	= false;

	//对象池,回收文本和表情
	private List<GameObject> ReclyLabel 	= new List<GameObject>();
	private List<GameObject> ReclyFace		= new List<GameObject>();

	/// <summary>
	/// 1-based number of the line being filled, used as the key into line2LabOrFace.
	/// </summary>
	private int crtLineCount 				= 1;

	/// <summary>
	/// Stacks of open markup tags under the keys "u", "url" and "color". ParseSymbol pushes and
	/// pops them, and GetSymbol joins them into a prefix string.
	/// </summary>
	private Dictionary<string,List<string>> sbList = new Dictionary<string, List<string>>();
	private int backBeginPosX;
	/// <summary>
	/// Summed width of every piece on all lines. Adjust uses it for the back width and caps it at
	/// MaxLineWidth.
	/// </summary>
	private int labelLenth = 0;

	/// <summary>
	/// Tags still open at the end of the last label, so the next wrapped segment can reopen them.
	/// </summary>
	private string sSymbol = string.Empty;

	public int depth 		= 4;
	public int labelDepth 	= 51;
	public bool useDepth	= true;

	public class LabelType
	{
		public string info;
		public InfoType type;
		public int line;

		public LabelType(string text,InfoType tp)
		{
			info 		= text;
			type		= tp;
			
		}
	}

	/// <summary>
	/// Static, so all instances share one list. Each Awake replaces it, and Reset clears it before
	/// every parse.
	/// </summary>
	private static List<LabelType> list;
	
	// Use this for initialization
	void Awake () {
		list = new List<LabelType>();
		line2LabOrFace = new Dictionary<int,List<RecordInfo>>();
		FaceAtlas = (ResourceManager.GetResource(FaceAtlasPath,this.gameObject) as GameObject).GetComponent<UIAtlas>();
		if(back == null)
		{
			back = transform.FindChild("back").GetComponent<UISprite>();
		}
		// The face depth follows the back sprite (back depth + 1) only when useDepth is off.
		// Otherwise the serialized depth is kept.
		if (back != null && !useDepth)
		{
			depth = back.GetComponent<UIWidget>().depth + 1;
		}
		// The starting x of back is kept so that Adjust can right-align the bubble against it.
		if(back!=null)
			backBeginPosX = (int)back.transform.localPosition.x;
	}

	string m_text;
	public string chattext
	{
		get
		{
			return m_text;
		}
		// The order matters: pool the old children, clear the state, split the text, create the
		// pieces, then lay them out.
		set
		{
			ClearLabAndFace();
			m_text = value;
			Reset();
			ParseSymbol(m_text);
			CreateSymbol(list);
			Adjust();
		}
	}

	public void Reset()
	{
		sSymbol 		= string.Empty;
		needEndURL 		= false;
		sbList 			= new Dictionary<string, List<string>>();
		currLineWidth 	= 0;
		crtLineCount 	= 1;
		line2LabOrFace 	= new Dictionary<int,List<RecordInfo>>();
		labelLenth		= 0;
		list.Clear();
	}

	/// <summary>
	/// Splits the text at each {digits} or #digits match. For example, "hi{3}yo" gives Text "hi",
	/// Face "{3}", Text "yo", and a string with no match becomes a single Text entry.
	/// </summary>
	static void ParseSymbol(string value)
	{
		if (string.IsNullOrEmpty(value))
			return;

		int mIndex	= 0;
		int matchEnd = 0;
		string strBefer = value;
		string[] mStrings = new string[]{@"((\{\d+\})|(#\d+))"};
		MatchCollection mMatches = Regex.Matches(value,mStrings[0]);

		if(mMatches.Count >0)
		{
			foreach(Match mRegMatch in mMatches)
			{
				string faceKey = mRegMatch.Value;
				// The key is searched in the not-yet-consumed remainder, so each match is taken
				// from what is left after the previous piece.
				mIndex=strBefer.IndexOf(faceKey);
				matchEnd = mIndex + faceKey.Length;
				if(mIndex>-1)
				{
					string textStr=strBefer.Substring(0,mIndex);
					if(!string.IsNullOrEmpty(textStr))
						list.Add(new LabelType(textStr,InfoType.Text));
					if(!string.IsNullOrEmpty(faceKey))
						list.Add(new LabelType(faceKey,InfoType.Face));
					strBefer=strBefer.Substring(matchEnd);
				}
			}
			
			// Any text after the last face code becomes the final Text piece.
			if (!string.IsNullOrEmpty(strBefer))
			{
				list.Add(new LabelType(strBefer,InfoType.Text));
			}
		}else{
			list.Add(new LabelType(strBefer,InfoType.Text));
		}
	
	}
	private void CreateSymbol(List<LabelType> list)
	{
		foreach(LabelType item in list)
		{
			switch (item.type)
			{
				case InfoType.Text:
					CreateTextLabel(item.info);
					break;
				case InfoType.Face:
					CreateFace(item.info);
					break;
			}
		}
	}

	private void CreateTextLabel(string value)
	{
		GameObject go;

		// Reuses a pooled label when one is available. Otherwise it instantiates one from
		// LabelPrefabPath.
		if(ReclyLabel.Count >0)
		{
			go		 = ReclyLabel[0];
			go.SetActive(true);
			ReclyLabel.RemoveAt(0);
		}else{
			go = ResourceManager.InstantiateObject(LabelPrefabPath,"label",true) as GameObject;
		}

		RecordCreate(go,InfoType.Text);
		go.transform.parent 			=back.transform;  
		UILabel mLabel					= go.GetComponent<UILabel>();
		mLabel.fontSize					= TextSize;
		go.GetComponent<UIWidget>().depth = labelDepth;
		go.transform.localScale			= Vector3.one;
		string overTexts 				= string.Empty;
		string leftStr 					= string.Empty;
		
		// Only the space left on the current line is offered. CalTextBr marks each overflow point
		// with a '\t'.
		overTexts 						= CalTextBr(value, (MaxLineWidth - currLineWidth), mLabel.trueTypeFont, mLabel.fontSize);

		char[] temp 					= new char[]{'\t', '\n'};
		int brIndex 					= overTexts.IndexOfAny(temp);
		
		// Everything up to and including the first break stays in this label. The rest is handled
		// by a recursive call on a new line.
		if(brIndex > -1)
		{
			leftStr 					= overTexts.Substring(0,brIndex + 1);
		}
		else
		{
			leftStr 					= overTexts;	
		}
		overTexts						= overTexts.Remove(0, leftStr.Length);
		leftStr 						= leftStr.Replace("\t", string.Empty).Replace("\n", string.Empty);
		overTexts 						= overTexts.Replace("\t", string.Empty);
		// The reopened tags are put in front. StripSymbols is called for the open tags it reports
		// through sSymbol and needEndURL.
		leftStr 						= sSymbol + leftStr;
		StripSymbols(leftStr, ref sSymbol, ref needEndURL);
		// If an underline or url tag is still open at the end of this segment, a closing "[/url]"
		// is added to the label.
		if(needEndURL)
			leftStr 					+= "[/url]";
		mLabel.text 					= leftStr;
		labelLenth						+=mLabel.width;
		currLineWidth					+= mLabel.width;
		// The remainder starts a new line with the carried tags in front. Each recursion records
		// its label on the incremented line before wrapping again.
		if(overTexts.Length > 0)
		{
			overTexts 					= sSymbol + overTexts;
			sSymbol 					= string.Empty;
			currLineWidth				= 0;
			crtLineCount				+= 1;
			CreateTextLabel(overTexts);
		}
	}

	private void CreateFace(string value)
	{
		string mStringsRegEx = @"\d+";
		string code = value;
		// Only the digits are used as the sprite name, so "{12}" and "#12" both look up "12".
		Match mMatch =Regex.Match(value,mStringsRegEx);
		value =mMatch.Value;
		UISpriteData spriteData = FaceAtlas.GetSprite(value);
		// "100" is accepted even when the atlas lacks it. Any other unknown key is shown as typed:
		// "{7}" with no sprite "7" becomes text "{7}".
		if(spriteData != null || value == "100")
		{
			GameObject go;
			
			if(ReclyFace.Count >0)
			{
				go 			= ReclyFace[0];
				go.SetActive(true);
				ReclyFace.RemoveAt(0);
			}
			else{
				go = ResourceManager.InstantiateObject(FacePrefabPath,"face",true) as GameObject;
			}
			
			go.transform.parent 		= back.transform;
			go.transform.localScale		= new Vector3(1,1,1);
			go.GetComponent<UIWidget>().depth = depth;
			UISprite mSprite 			= go.GetComponent<UISprite>();
			mSprite.spriteName 		 	= value;
			UIWidget mUIWidget			= go.GetComponent<UIWidget>();
			mUIWidget.height			= (int)FaceSize.y;
			mUIWidget.width				= (int)FaceSize.x;
			mUIWidget.pivot				= UIWidget.Pivot.TopLeft;
			// Wraps before placing the face if it would overflow. For example, with 520 used, a 32
			// px face and a 540 limit, 552 > 540, so the face starts a new line.
			if(MaxLineWidth < currLineWidth + mUIWidget.width)
			{
				currLineWidth 		 	= 0;
				crtLineCount			+=1;
			}
			// The face is recorded after the wrap check so that it lands on the new line.
			RecordCreate(go,InfoType.Face);
			if(value == "100")
			{
				// The wrap check above used FaceSize.x, but "100" then takes up only 24 px.
				mUIWidget.width = 24;
				mUIWidget.height = 24;
			}
			labelLenth		+=mUIWidget.width;
			currLineWidth 	+= mUIWidget.width;
		}else{
			CreateTextLabel(code);
		}
	}
	
	/// <summary>
	/// Adds the piece to the current line's list. Adjust walks keys 1..Count, which match because
	/// every increment of crtLineCount is followed at once by a RecordCreate on that line.
	/// </summary>
	private void RecordCreate(GameObject go,InfoType type)
	{
		if (!line2LabOrFace.ContainsKey(crtLineCount))
		{
			List<RecordInfo>l	= new List<RecordInfo>();
			line2LabOrFace.Add(crtLineCount, l);
		}
		RecordInfo _nInfo;
		_nInfo.type = type;
		_nInfo.Go =go;
		line2LabOrFace[crtLineCount].Add(_nInfo);
	}

	/// <summary>
	/// 按可显示宽度在文本中插入换行符"\t"
	/// </summary>
	/// <returns>插入换行符后的文本</returns>
	/// <param name="regionWidth">可显示宽度</param>
	/// <param name="text">文本(带符号)</param>
	/// <param name="font">字体</param>
	private string CalTextBr(string text, int regionWidth, Font font, int fontSize)
	{
	    // Resets the tag stacks so that only the tags inside this text are tracked.
	    sbList["u"] = new List<string>();
		sbList["url"] = new List<string>();
		sbList["color"] = new List<string>();
	    // Loads the glyphs at this size so GetCharacterInfo returns their widths.
	    font.RequestCharactersInTexture(text, fontSize);	        
		float lineWidth = 0f;
		int j = text.Length;
		for (int i = 0; i < j; ++i)
		{
		    if (text[i] == '\n')
		        continue;
		    if (text[i] == '[')
		    {
		        int count = i;
		        // A recognized tag moves i past itself and takes up no width. The i -= 1 offsets
		        // the loop's ++i, so the next pass lands on the first character after the tag.
		        ParseSymbol(text, ref i);
		        if (i > count + 1)
		        {
		            i -= 1;
		            continue;
		        }
		    }

		    if (i >= text.Length) break;

		    CharacterInfo character;
		    font.GetCharacterInfo(text[i], out character, fontSize);	            

		    float w = character.width;
		    // A '\t' is inserted in front of the overflowing character. On the next pass that
		    // character is measured as the first one of the new line. For example, with a region
		    // of 100 and 30 px glyphs, the break falls before the fourth glyph.
		    if (lineWidth + w > regionWidth)
		    {
		        text = text.Insert(i, "\t");
		        lineWidth = 0f;
		    }
		    else
		    {
		        lineWidth += w;
		    }
		}

	    return text;
	}

	/// <summary>
	/// 是否为符号文本
	/// </summary>
	/// <param name="text">文本</param>
	/// <param name="index">当前游标</param>
	/// <returns>是否为有效文本</returns>
	private bool ParseSymbol(string text, ref int index)
	{
		// Recognizes one markup tag at index. On a match it moves index past the tag, updates the
		// stacks and returns true. Otherwise it returns false and leaves index unchanged.
		int length = text.Length;

		if (index + 3 > length || text[index] != '[')
		    return false;

		string str;
		char sta;

	    // "[-]"
	    if (text[index + 2] == ']')
	    {
	        if (text[index + 1] == '-')
	        {
		        if ((sbList["color"] != null) && (sbList["color"].Count > 0))
		        {
		            sbList["color"].RemoveAt(sbList["color"].Count - 1);
		        }
		        index += 3;
		        return true;
	        }

		    str = text.Substring(index, 3);
		    switch (str)
		    {
		        // 加粗、斜体、删除线无效
		        case "[b]":
		        case "[i]":
		        case "[s]":
		            index += 3;
		            return true;

		        case "[u]":
		            sbList["u"].Add("[u]");
		            index += 3;
		            return true;
		    }
	    }

	    if (index + 4 > length)
	        return false;

	    // "[/*]"
	    if (text[index + 3] == ']')
	    {
	        str = text.Substring(index, 4);
	        switch (str)
	        {
	            // 加粗、斜体、删除线无效
	            case "[/b]":
	            case "[/i]":
	            case "[/s]":
	                index += 4;
	                return true;

	            case "[/u]":
	                if ((sbList["u"] != null) && (sbList["u"].Count > 0))
	                {
	                    sbList["u"].RemoveAt(sbList["u"].Count - 1);
	                }
	                index += 4;
	                return true;
	        }
	    }

	    if (index + 5 > length)
	        return false;

	    // "[*/]"
	    if (text[index + 4] == ']')
	    {
	        str = text.Substring(index, 5);
	        switch (str)
	        {
	            case "[sub]": // 下表无效
	            case "[sup]": // 上表无效
	                index += 5;
	                return true;
	        }
	    }

	    if (index + 6 > length)
	        return false;

	    // "[/***]"
	    if (text[index + 5] == ']')
	    {
	        str = text.Substring(index, 6);
	        switch (str)
	        {
	            case "[/sub]": //下表无效
	            case "[/sup]": //上表无效
	                index += 6;
	                return true;

	            case "[/url]":
		            if ((sbList["url"] != null) && (sbList["url"].Count > 0))
		            {
		                sbList["url"].RemoveAt(sbList["url"].Count - 1);
		            }
	                index += 6;
	                return true;
	        }
	    }

	    // "[url=]"
	    if (text[index + 1] == 'u' && text[index + 2] == 'r' && text[index + 3] == 'l' && text[index + 4] == '=')
	    {
	        int idx = text.IndexOf(']', index + 4);
	        if (idx != -1)
	        {
		        sbList["url"].Add(text.Substring(index, idx - index + 1));				
	            index = idx + 1;
	            return true;
	        }
	    }

	    if (index + 8 > length)
	        return false;

	    // "[######]"
	    if (text[index + 7] == ']')
	    {
	        bool markColor = true;
	        for (int i = 0; i < 6; ++i)
	        {
	      	    markColor = true;
	            sta = text[i + index + 1];
	            if ((sta < '0' || sta > '9') && (sta < 'a' || sta > 'f') && (sta < 'A' || sta > 'F'))
	            {
	                markColor = false;
	                break;
	            }               
	        }

	        if(markColor)
	        {
	        	sbList["color"].Add(text.Substring(index, 8));
	        	index += 8;
	        	return true;
	        }
	    }

	    return false;
	}

	
	/// <summary>
	/// Returns the text with all recognized tags removed. The open-tag state is discarded.
	/// </summary>
	public string StripSymbols(string text)
	{
		string sym = string.Empty;
		bool needEnd = false;
		string result = StripSymbols(text, ref sym, ref needEnd);
		return result;
	}
	private	string StripSymbols(string text, ref string symbol, ref bool needEndURL)
	{
		if (text != null)
		{
		    sbList["u"] = new List<string>();
			sbList["url"] = new List<string>();
			sbList["color"] = new List<string>();

	        int index = 0;
	        int length = text.Length;

	        // After a removal, index stays in place, so back-to-back tags such as "[u][ff0000]"
	        // are each removed.
	        while (index < length)
	        {
	            char ch = text[index];
	            if (ch == '[')
	            {
	                int newIndex = index;
	                if (ParseSymbol(text, ref newIndex))
	                {
	                    text = text.Remove(index, newIndex - index);
	                    length = text.Length;
	                    continue;
	                }
	            }
	            ++index;

		    }
		}
		// An open url or underline tag means the label must be closed with "[/url]".
		if (sbList["url"].Count > 0 || sbList["u"].Count > 0)
			needEndURL = true;
		else
			needEndURL = false;

		symbol = GetSymbol();
		return text;
	}

	/// <summary>
	/// 该行是否含有表情
	/// </summary>
	/// <returns><c>true</c>, if have face was lined, <c>false</c> otherwise.</returns>
	/// <param name="line">Line.</param>
	private bool LineHaveFace(int line)
	{
		// The line must exist in line2LabOrFace. Adjust only asks for keys from 1 to Count.
		List<RecordInfo> reconds = line2LabOrFace[line];

		if(reconds == null)
			return false;

		foreach(RecordInfo record in reconds)
		{
			if(record.type == InfoType.Face)
				return true;
		}

		return false;

	}

	/// <summary>
	/// 调节位置
	/// </summary>
	public void Adjust()
	{
		//区分左右
		int PaddingLeft	= paddingBgLeft;
		if(isRight)
		{
			PaddingLeft	= paddingBgRight;
		}
		int nOffseX		= PaddingLeft;
		int nOffseY		= -paddingBgTop;
		// Lines are numbered from 1 up to Count, in the order they were created.
		int lineCount 	= line2LabOrFace.Count;

		bool lineHaveFace = false;
		for (int i = 1; i <= lineCount; ++i) 
		{
			int OffseyOfBackLine = 0;
			// On a line that has a face, text is lowered by FaceSize.y - TextSize, which is 12
			// with the defaults, while faces keep the line's top y.
			if(LineHaveFace(i))
			{
				OffseyOfBackLine = (int)(FaceSize.y - TextSize);
				lineHaveFace = true;
			}else{
				lineHaveFace = false;
			}
			foreach(var v in line2LabOrFace[i])
			{
				int vWith = 0;
				if(v.type == InfoType.Text)
				{
					UILabel mLabel 		= (UILabel)v.Go.GetComponent("UILabel");
					vWith 				= mLabel.width;
					v.Go.transform.localPosition = new Vector3(nOffseX,nOffseY - OffseyOfBackLine,0);

				}else if(v.type == InfoType.Face)
				{
					UISprite mSprite 	= (UISprite)v.Go.GetComponent("UISprite");
					vWith 				= mSprite.width;	
					v.Go.transform.localPosition = new Vector3(nOffseX,nOffseY,0);
				}
				nOffseX += vWith;
			}
			nOffseX = paddingBgLeft;
			if(isRight)
			{
				nOffseX			= paddingBgRight;
			}
			// A line that has a face also pushes the next line down by the extra 12.
			nOffseY 			-= cellHeight;
			if(lineHaveFace)
				nOffseY 		-= (int)(FaceSize.y - TextSize);
		}

		if(back == null)
			return;
		// lineHaveFace now describes the last line only. For example, two text lines with top
		// padding 5 and cellHeight 30 give y = -65, then 65 - 30 + 20 + 5 = 60.
		int backHeight 				= Mathf.Abs(nOffseY);
		int backHeightOffset;
		if(lineHaveFace)
		{
			backHeightOffset		= backHeight - cellHeight - (int)(FaceSize.y - TextSize);
			backHeightOffset		+=(int)FaceSize.y;
		}else{
			backHeightOffset		= backHeight - cellHeight;
			backHeightOffset		+= TextSize;
		}
		backHeightOffset			+=paddingBgButtom;
		back.height 				= backHeightOffset;
		
		// Content that wraps uses the full line width. A 300 px single line gives 5 + 300 + 5 =
		// 310.
		if(labelLenth >= MaxLineWidth)
			back.width = paddingBgLeft + MaxLineWidth + paddingBgRight;
		else
			back.width = paddingBgLeft + labelLenth + paddingBgRight;
		
		// Keeps the right edge fixed at backBeginPosX + MaxLineWidth, so a narrower bubble grows
		// leftward.
		if(isRight)
		{
			Vector3 temp		= back.transform.localPosition;
			back.transform.localPosition = new Vector3(backBeginPosX + MaxLineWidth - back.width,temp.y,temp.z);
		}

	}

	/// <summary>
	/// Deactivates every child of back and pools it by name ("label" or "face"), which are the
	/// names passed to InstantiateObject. Children with any other name are hidden but not pooled.
	/// </summary>
	public void ClearLabAndFace()
	{
		ReclyFace 	= new List<GameObject>();
		ReclyLabel 	= new List<GameObject>();
		for(int i = 0; i < back.transform.childCount; i++)
		{
			GameObject full = back.transform.GetChild(i).gameObject;
			full.SetActive(false);
			full.transform.localPosition = new Vector3(0,0,0);
			back.height 			= 1;

			if (full.name == "label")
			{
				ReclyLabel.Add(full);
			}	
			else if (full.name == "face")
			{
				ReclyFace.Add(full);
			}
		}
	}

	/// <summary>
	/// Joins the open tags in the order colors, then underlines, then urls, for example
	/// "[ff0000][u]".
	/// </summary>
	private string  GetSymbol()
	{
		string retStr 	= string.Empty;
		List<string> colors 		= sbList["color"];
		List<string> us 		    = sbList["u"];
		List<string> urls 		    = sbList["url"];
		List<List<string>> groups 	= new List<List<string>>();
		groups.Add(colors);
		groups.Add(us);
		groups.Add(urls);
		foreach(List<string> vs in groups)
		{
			for(int i = 0 ;i<vs.Count;i++) 
			{
				retStr+=vs[i];
			}
		}
		return retStr;
	}

	/// <summary>
	/// Takes effect the next time chattext is set, because Adjust and the wrapping read these
	/// fields.
	/// </summary>
	public void InitAttr(int lineSize,int top,int buttom,int left,int right)
	{
		MaxLineWidth = lineSize;
		paddingBgTop = top;
		paddingBgButtom = buttom;
		paddingBgLeft = left;
		paddingBgRight = right;
	}
}

/*
 * Lays out one chat bubble from a message string, placing text labels and face sprites as children
 * of the `back` sprite and sizing that sprite to fit. Setting `chattext` drives the whole pass: it
 * pools the old children, resets the layout cursor, splits the string into text and face segments
 * in the static `list`, then places each segment, wrapping lines by measured glyph width. Open
 * colour, underline and url tags are carried from one wrapped line into the next. A final pass
 * moves lines down where faces are taller than the text and sets the background height. The atlas,
 * its sprite names and the segment list are static, so every instance shares them, and each
 * `Awake` empties the list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIChatItem : MonoBehaviour
{
	/// <summary>
	/// `NONE` is what `getGoType` returns for an object that has neither a sprite nor a label.
	/// </summary>
	public enum InfoType
	{
		Text,
		Face,
		NONE
	}

	public class LabelType
	{
		public string info;

		public UIChatItem.InfoType type;

		public int line;

		public LabelType(string text, UIChatItem.InfoType tp)
		{
			this.info = text;
			this.type = tp;
		}
	}

	public string FacePrefabPath;

	public string LabelPrefabPath;

	public string FaceAtlasPath;

	/// <summary>
	/// Loaded once by `CheckLoadingAltas` and then shared by every instance.
	/// </summary>
	private static UIAtlas FaceAtlas = null;

	public UISprite back;

	/// <summary>
	/// Vertical step between lines; the background also grows by this much for each wrapped line.
	/// </summary>
	public int cellHeight = 30;

	/// <summary>
	/// Right edge for layout: text on a line may use `MaxLineWidth - positionX`, and a face that
	/// would cross it starts a new line.
	/// </summary>
	public int MaxLineWidth = 540;

	public int TextSize = 20;

	public Vector2 FaceSize = new Vector2(32f, 32f);

	public bool isRight;

	public bool isYuYing;

	public UnityEngine.Font useFont;

	public int offsetX;

	public int offsety;

	/// <summary>
	/// Zero or less means no limit; once `crtLineCount` reaches it, any content that would start a
	/// new line is dropped.
	/// </summary>
	public int maxLine;

	public int backHeightOffset = 0;

	/// <summary>
	/// Together with `positionY`, this is the cursor where the next label or face is placed;
	/// `Reset` puts it back at `offsetX`/`offsety`.
	/// </summary>
	private int positionX;

	/// <summary>
	/// Extra indent, added once by `CreateTextLabel` when a label begins a line below the first and
	/// the cursor still sits at `offsetX`.
	/// </summary>
	public int nextOffsetX;

	private int positionY;

	/// <summary>
	/// Deactivated label children that `ClearLabAndFace` collected, reused from the front before
	/// new ones are instantiated.
	/// </summary>
	private List<GameObject> ReclyLabel = new List<GameObject>();

	private List<GameObject> ReclyFace = new List<GameObject>();

	/// <summary>
	/// One-based index of the line being filled, used as the key in `line2LabOrFace`.
	/// </summary>
	private int crtLineCount = 1;

	public int labelDepth = 51;

	public int faceDepth = 4;

	public bool useLabelDepth = true;

	/// <summary>
	/// Running sum of the widths of every placed label and face, used by `ShowSymbol` to shrink the
	/// background.
	/// </summary>
	public int labelLenth;

	/// <summary>
	/// Sprite names of the face atlas; a face code's digits must match one of them.
	/// </summary>
	public static List<string> Prefabs;

	/// <summary>
	/// The background's depth plus one, set in `Awake`.
	/// </summary>
	private int depth = 1;

	/// <summary>
	/// Zeroed by `Reset` and added to `offsetX` as the left edge of every wrapped line.
	/// </summary>
	public int labelNameWidth;

	/// <summary>
	/// Stacks of tags that are still open, keyed "color", "u" and "url"; `StripSymbols` and
	/// `CalTextBr` recreate all three keys before use.
	/// </summary>
	private Dictionary<string, List<string>> sbList = new Dictionary<string, List<string>>();

	/// <summary>
	/// Tags still open at the end of the last placed line, prepended to the next line so its
	/// formatting continues.
	/// </summary>
	private string sSymbol = string.Empty;

	public static List<UIChatItem.LabelType> list;

	private string m_text;

	/// <summary>
	/// True when url or underline tags remain open after a line; `CreateTextLabel` then closes the
	/// line with "[/url]".
	/// </summary>
	private bool needEndURL;

	/// <summary>
	/// Matches a face code written as digits in braces or after a hash, e.g. "{12}" or "#12".
	/// </summary>
	public static Regex faceRegex = new Regex("((\\{\\d+\\})|(#\\d+))");

	public static Regex faceNumRegex = new Regex("\\d+");

	/// <summary>
	/// Set when the face "100" is placed; it cancels the face height offset and the title shift for
	/// the whole item.
	/// </summary>
	private bool NotAdjust = false;

	/// <summary>
	/// Maps each line number to the labels and faces placed on it, so `AdjLabAndFacePos` can move
	/// lines as a unit.
	/// </summary>
	private Dictionary<int, List<GameObject>> line2LabOrFace;

	/// <summary>
	/// Empties the shared segment list, finds a child named "back" when none is assigned, and draws
	/// faces one depth above it.
	/// </summary>
	private void Awake()
	{
		UIChatItem.list = new List<UIChatItem.LabelType>();
		this.CheckLoadingAltas();
		this.line2LabOrFace = new Dictionary<int, List<GameObject>>();
		if (this.back == null)
		{
			this.back = base.transform.FindChild("back").GetComponent<UISprite>();
		}
		if (this.back != null)
		{
			this.depth = this.back.GetComponent<UIWidget>().depth + 1;
		}
	}

	/// <summary>
	/// Loads the atlas only while the static field is null, so the first instance's `FaceAtlasPath`
	/// decides it for all.
	/// </summary>
	public void CheckLoadingAltas()
	{
		if (UIChatItem.FaceAtlas == null)
		{
			UIChatItem.FaceAtlas = (ResourceManager.GetResource(this.FaceAtlasPath, base.gameObject) as GameObject).GetComponent<UIAtlas>();
			if (UIChatItem.Prefabs == null)
			{
				UIChatItem.Prefabs = new List<string>();
				for (int i = 0; i < UIChatItem.FaceAtlas.spriteList.Count; i++)
				{
					UIChatItem.Prefabs.Add(UIChatItem.FaceAtlas.spriteList[i].name);
				}
			}
		}
	}

	public string chattext
	{
		get
		{
			return this.m_text;
		}
		// The order matters: old children must be pooled before `Reset` and placement, and
		// positions can be adjusted only after every object is recorded per line.
		set
		{
			this.ClearLabAndFace();
			this.m_text = value;
			this.Reset();
			UIChatItem.ParseSymbol(value);
			this.ShowSymbol(UIChatItem.list);
			this.AdjLabAndFacePos();
			NGUITools.UpdateWidgetCollider(this.back.gameObject);
		}
	}

	/// <summary>
	/// The sprite check comes first, so an object holding both components counts as a face.
	/// </summary>
	private UIChatItem.InfoType getGoType(GameObject go)
	{
		if (go.GetComponent<UISprite>())
		{
			return UIChatItem.InfoType.Face;
		}
		if (go.GetComponent<UILabel>())
		{
			return UIChatItem.InfoType.Text;
		}
		return UIChatItem.InfoType.NONE;
	}

	private bool ALineHaveFace(List<GameObject> goList)
	{
		foreach (GameObject go in goList)
		{
			if (this.getGoType(go) == UIChatItem.InfoType.Face)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// For items named "UIChatItem6", "UIChatItem3" or "UIChatItem7", moves "pingdaoBg" (and
	/// "CheckBox" on "UIChatItem7") down by the face offset. With `FaceSize.y` 32 and `TextSize` 20
	/// the offset is 12.
	/// </summary>
	private void AdjustTitle()
	{
		int faceOffset = (int)this.FaceSize.y - this.TextSize;
		string itemName = base.gameObject.name;
		if ((itemName != "UIChatItem6" && itemName != "UIChatItem3" && itemName != "UIChatItem7") || this.NotAdjust)
		{
			return;
		}
		Transform root = base.gameObject.transform;
		Transform child = root.FindChild("pingdaoBg");
		Vector3 localPosition = child.localPosition;
		localPosition.y -= faceOffset;
		child.localPosition = localPosition;
		if (itemName == "UIChatItem7")
		{
			child = root.FindChild("CheckBox");
			localPosition = child.localPosition;
			localPosition.y -= faceOffset;
			child.localPosition = localPosition;
		}
	}

	private void AdjLabAndFacePos()
	{
		int faceOffset = (int)this.FaceSize.y - this.TextSize;
		if (this.NotAdjust)
		{
			faceOffset = 0;
		}
		if (this.isYuYing)
		{
			return;
		}
		int lineCount = this.line2LabOrFace.Count;
		int lineY = this.offsety;
		List<GameObject> firstLine;
		if (!this.line2LabOrFace.TryGetValue(1, out firstLine))
		{
			return;
		}
		if (this.ALineHaveFace(firstLine))
		{
			foreach (GameObject go in firstLine)
			{
				if (this.getGoType(go) == UIChatItem.InfoType.Face)
				{
					Transform transform = go.transform;
					Vector3 localPosition = transform.localPosition;
					localPosition.y -= faceOffset;
					transform.localPosition = localPosition;
				}
			}
			lineY -= faceOffset;
			this.AdjustTitle();
		}
		// Relies on line keys running 1..lineCount with no gaps; `crtLineCount` only rises just
		// before an object is recorded on the new line.
		for (int i = 2; i <= lineCount; i++)
		{
			foreach (GameObject go in this.line2LabOrFace[i])
			{
				Transform transform = go.transform;
				Vector3 localPosition = transform.localPosition;
				localPosition.y = lineY - this.cellHeight;
				transform.localPosition = localPosition;
			}
			lineY -= this.cellHeight;
			if (this.ALineHaveFace(this.line2LabOrFace[i]))
			{
				foreach (GameObject go in this.line2LabOrFace[i])
				{
					if (this.getGoType(go) == UIChatItem.InfoType.Face)
					{
						Transform transform = go.transform;
						Vector3 localPosition = transform.localPosition;
						localPosition.y -= faceOffset;
						transform.localPosition = localPosition;
					}
				}
				lineY -= faceOffset;
			}
		}
		// Example with `offsety` -10, `cellHeight` 30 and two lines without faces: `lineY` ends at
		// -40, giving 30 + 30 + 20 - 10 = 70.
		int backHeight = this.offsety - lineY + this.cellHeight + Mathf.Abs(this.offsety) * 2 - (this.cellHeight - 20);
		if (base.gameObject.name == "Talk")
		{
			backHeight += 11;
		}
		this.back.height = backHeight;
	}

	private void RecordCreate(GameObject go)
	{
		if (!this.line2LabOrFace.ContainsKey(this.crtLineCount))
		{
			List<GameObject> lineObjects = new List<GameObject>();
			this.line2LabOrFace.Add(this.crtLineCount, lineObjects);
		}
		this.line2LabOrFace[this.crtLineCount].Add(go);
	}

	/// <summary>
	/// Splits the message into Text and Face segments in the static `list`. "a{1}b#2" gives Text
	/// "a", Face "{1}", Text "b", Face "#2". Null or empty input adds nothing.
	/// </summary>
	private static void ParseSymbol(string value)
	{
		int start = 0;
		int end = 0;
		if (string.IsNullOrEmpty(value))
		{
			return;
		}
		MatchCollection matches = UIChatItem.faceRegex.Matches(value);
		if (matches.Count > 0)
		{
			string rest = value;
			foreach (Match match in matches)
			{
				string face = match.Value;
				// The text before each match is removed as the loop goes on, so the search runs
				// from the end of the previous match.
				start = rest.IndexOf(face);
				end = start + face.Length;
				if (start > -1)
				{
					string before = rest.Substring(0, start);
					if (!string.IsNullOrEmpty(before))
					{
						UIChatItem.list.Add(new UIChatItem.LabelType(before, UIChatItem.InfoType.Text));
					}
					if (!string.IsNullOrEmpty(face))
					{
						UIChatItem.list.Add(new UIChatItem.LabelType(face, UIChatItem.InfoType.Face));
					}
					rest = rest.Substring(end);
				}
			}
			if (!string.IsNullOrEmpty(rest))
			{
				UIChatItem.list.Add(new UIChatItem.LabelType(rest, UIChatItem.InfoType.Text));
				return;
			}
		}
		else
		{
			UIChatItem.list.Add(new UIChatItem.LabelType(value, UIChatItem.InfoType.Text));
		}
	}

	/// <summary>
	/// Places the segments in order and stops at the first one that reports the line limit was
	/// reached. It then sets the background width by object name.
	/// </summary>
	private void ShowSymbol(List<UIChatItem.LabelType> list)
	{
		foreach (UIChatItem.LabelType item in list)
		{
			bool stop = false;
			switch (item.type)
			{
			case UIChatItem.InfoType.Text:
				stop = this.CreateTextLabel(item.info);
				break;
			case UIChatItem.InfoType.Face:
				stop = this.CreateFace(item.info);
				break;
			}
			if (stop)
			{
				break;
			}
		}
		this.back.height += this.backHeightOffset;
		string itemName = base.gameObject.name;
		if (itemName == "UIChatItem4")
		{
			// The width becomes `labelLenth + 28`, limited to 160..240. For example, a
			// `labelLenth` of 100 gives 128, which is raised to 160.
			int maxWidth = 240;
			if (this.labelLenth < maxWidth - 28)
			{
				this.back.width = this.labelLenth + 28;
			}
			else
			{
				this.back.width = maxWidth;
			}
			if (this.back.width < 160)
			{
				this.back.width = 160;
			}
		}
		if (itemName == "UIChatItem5")
		{
			int maxWidth = 240;
			if (this.labelLenth < maxWidth - 28)
			{
				this.back.width = this.labelLenth + 28;
			}
			else
			{
				this.back.width = maxWidth;
			}
			if (this.back.width < 160)
			{
				this.back.width = 160;
			}
			Transform transform = this.back.transform;
			// Sets x to `108 - width`, so a wider bubble moves further left.
			transform.localPosition = new Vector3(108 - this.back.width, transform.localPosition.y, 0f);
		}
		if (this.labelLenth < this.back.width - 28)
		{
			if (itemName == "UIChatItem1" || itemName == "UIChatItem7")
			{
				this.back.width = this.labelLenth + 28;
			}
			if (itemName == "UIChatItem2")
			{
				Transform backTransform = this.back.transform;
				Vector3 localPosition = backTransform.localPosition;
				// Shifts the bubble right by the width it gives up, so that it stays aligned to
				// the right as it shrinks.
				backTransform.localPosition = new Vector3(localPosition.x + this.MaxLineWidth - this.labelLenth - 7f, localPosition.y, 0f);
				this.back.width = this.labelLenth + 28;
			}
		}
		if (this.labelLenth < this.back.width - 40 && (itemName == "Talk" || itemName == "Notify(Clone)"))
		{
			this.back.width = this.labelLenth + 40;
		}
		if (this.labelLenth < this.back.width && itemName == "UIChuanWen")
		{
			this.back.width = this.labelLenth;
		}
		if (itemName == "Talk")
		{
			this.back.transform.localPosition = new Vector3(0 - this.back.width / 2, this.back.height - 20, 0f);
		}
	}

	/// <summary>
	/// Joins the open tags in the order colour, underline, url. It needs all three `sbList` keys to
	/// exist.
	/// </summary>
	private string GetSymbol()
	{
		string symbol = string.Empty;
		List<string> colorList = this.sbList["color"];
		List<string> underlineList = this.sbList["u"];
		List<string> urlList = this.sbList["url"];
		List<List<string>> groups = new List<List<string>>();
		groups.Add(colorList);
		groups.Add(underlineList);
		groups.Add(urlList);
		foreach (List<string> group in groups)
		{
			for (int i = 0; i < group.Count; i++)
			{
				symbol += group[i];
			}
		}
		return symbol;
	}

	/// <summary>
	/// Tries to read one markup tag at `index`, pushing or popping the tag stacks. On success it
	/// moves `index` past the tag and returns true; otherwise it returns false and leaves `index`
	/// unchanged. It checks lengths 3, 4, 5 and 6, then "[url=...]", then eight-character colour
	/// tags.
	/// </summary>
	private bool ParseSymbol(string text, ref int index)
	{
		int length = text.Length;
		if (index + 3 > length || text[index] != '[')
		{
			return false;
		}
		if (text[index + 2] == ']')
		{
			// "[-]" closes the most recent colour.
			if (text[index + 1] == '-')
			{
				List<string> colors = this.sbList["color"];
				if (colors != null)
				{
					int colorCount = colors.Count;
					if (colorCount > 0)
					{
						colors.RemoveAt(colorCount - 1);
					}
				}
				index += 3;
				return true;
			}
			string tag = text.Substring(index, 3);
			switch (tag)
			{
			// Bold, italic, strike, sub and sup tags are only stepped over, so they are never
			// carried to the next line.
			case "[b]":
				index += 3;
				return true;
			case "[i]":
				index += 3;
				return true;
			case "[u]":
				this.sbList["u"].Add("[u]");
				index += 3;
				return true;
			case "[s]":
				index += 3;
				return true;
			}
		}
		if (index + 4 > length)
		{
			return false;
		}
		if (text[index + 3] == ']')
		{
			string tag = text.Substring(index, 4);
			switch (tag)
			{
			case "[/b]":
				index += 4;
				return true;
			case "[/i]":
				index += 4;
				return true;
			case "[/u]":
			{
				List<string> underlines = this.sbList["u"];
				if (underlines != null)
				{
					int underlineCount = underlines.Count;
					if (underlineCount > 0)
					{
						underlines.RemoveAt(underlineCount - 1);
					}
				}
				index += 4;
				return true;
			}
			case "[/s]":
				index += 4;
				return true;
			}
		}
		if (index + 5 > length)
		{
			return false;
		}
		if (text[index + 4] == ']')
		{
			string tag = text.Substring(index, 5);
			switch (tag)
			{
			case "[sub]":
				index += 5;
				return true;
			case "[sup]":
				index += 5;
				return true;
			}
		}
		if (index + 6 > length)
		{
			return false;
		}
		if (text[index + 5] == ']')
		{
			string tag = text.Substring(index, 6);
			switch (tag)
			{
			case "[/sub]":
				index += 6;
				return true;
			case "[/sup]":
				index += 6;
				return true;
			case "[/url]":
			{
				List<string> urls = this.sbList["url"];
				if (urls != null)
				{
					int urlCount = urls.Count;
					if (urlCount > 0)
					{
						urls.RemoveAt(urlCount - 1);
					}
				}
				index += 6;
				return true;
			}
			}
		}
		// A url tag runs to the next ']', which may lie far from `index`. This check is reached
		// only when at least six characters remain.
		if (text[index + 1] == 'u' && text[index + 2] == 'r' && text[index + 3] == 'l' && text[index + 4] == '=')
		{
			int closeIndex = text.IndexOf(']', index + 4);
			if (closeIndex != -1)
			{
				this.sbList["url"].Add(text.Substring(index, closeIndex - index + 1));
				index = closeIndex + 1;
				return true;
			}
		}
		if (index + 8 > length)
		{
			return false;
		}
		// A colour tag is '[' followed by six hex digits and ']', e.g. "[ff0000]".
		if (text[index + 7] == ']')
		{
			bool isHex = true;
			for (int i = 0; i < 6; i++)
			{
				isHex = true;
				char ch = text[i + index + 1];
				if ((ch < '0' || ch > '9') && (ch < 'a' || ch > 'f') && (ch < 'A' || ch > 'F'))
				{
					isHex = false;
					break;
				}
			}
			if (isHex)
			{
				this.sbList["color"].Add(text.Substring(index, 8));
				index += 8;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the text with every recognised tag removed.
	/// </summary>
	public string StripSymbols(string text)
	{
		string symbol = string.Empty;
		bool endUrl = false;
		return this.StripSymbols(text, ref symbol, ref endUrl);
	}

	/// <summary>
	/// Removes recognised tags in place and leaves `i` where it is, so adjacent tags are also
	/// removed. The tag stacks left behind set `symbol` and `needEndURL`.
	/// </summary>
	private string StripSymbols(string text, ref string symbol, ref bool needEndURL)
	{
		if (text != null)
		{
			this.sbList["u"] = new List<string>();
			this.sbList["url"] = new List<string>();
			this.sbList["color"] = new List<string>();
			int i = 0;
			int length = text.Length;
			while (i < length)
			{
				char ch = text[i];
				if (ch == '[')
				{
					int end = i;
					if (this.ParseSymbol(text, ref end))
					{
						text = text.Remove(i, end - i);
						length = text.Length;
					}
					else
					{
						i++;
					}
				}
				else
				{
					i++;
				}
			}
		}
		if (this.sbList["url"].Count > 0 || this.sbList["u"].Count > 0)
		{
			needEndURL = true;
		}
		else
		{
			needEndURL = false;
		}
		symbol = this.GetSymbol();
		return text;
	}

	/// <summary>
	/// Places one line of text and recurses for the rest, so a long string yields one label per
	/// line. Returns true only when `maxLine` stops the layout.
	/// </summary>
	private bool CreateTextLabel(string value)
	{
		GameObject labelObject;
		if (this.ReclyLabel.Count > 0)
		{
			labelObject = this.ReclyLabel[0];
			labelObject.SetActive(true);
			this.ReclyLabel.RemoveAt(0);
		}
		else
		{
			labelObject = (ResourceManager.InstantiateObject(this.LabelPrefabPath, "label", true) as GameObject);
		}
		this.RecordCreate(labelObject);
		Transform transform = labelObject.transform;
		transform.parent = this.back.transform;
		UILabel uiLabel = labelObject.GetComponent<UILabel>();
		uiLabel.fontSize = this.TextSize;
		if (this.useLabelDepth)
		{
			labelObject.GetComponent<UIWidget>().depth = this.labelDepth;
		}
		else
		{
			labelObject.GetComponent<UIWidget>().depth = this.depth;
		}
		transform.localScale = Vector3.one;
		string rest = string.Empty;
		string line = string.Empty;
		if (this.positionY != 0 && this.positionX == this.offsetX)
		{
			this.positionX += this.nextOffsetX;
		}
		// `CalTextBr` marks the wrap point with a tab. For example, `MaxLineWidth` 540 and
		// `positionX` 100 leave 440 for this line.
		rest = this.CalTextBr(value, this.MaxLineWidth - this.positionX, uiLabel.trueTypeFont, uiLabel.fontSize);
		char[] breaks = new char[]
		{
			'\t',
			'\n'
		};
		int breakIndex = rest.IndexOfAny(breaks);
		if (breakIndex > -1)
		{
			// The line keeps its break character so that `Remove` drops it from `rest`, and then
			// the character is stripped from the line.
			line = rest.Substring(0, breakIndex + 1);
		}
		else
		{
			line = rest;
		}
		rest = rest.Remove(0, line.Length);
		line = line.Replace("\t", string.Empty).Replace("\n", string.Empty);
		// Any later tabs are removed because the rest is measured again in the recursive call.
		rest = rest.Replace("\t", string.Empty);
		line = this.sSymbol + line;
		// Its returned text is discarded: the label keeps its tags, and this call only records the
		// tags still open in `sSymbol` and `needEndURL`.
		this.StripSymbols(line, ref this.sSymbol, ref this.needEndURL);
		if (this.needEndURL)
		{
			line += "[/url]";
		}
		uiLabel.text = line;
		uiLabel.transform.localPosition = new Vector3(this.positionX, this.positionY, 0f);
		this.positionX += uiLabel.width;
		this.labelLenth += uiLabel.width;
		if (rest.Length > 0)
		{
			if (this.maxLine > 0 && this.crtLineCount >= this.maxLine)
			{
				// The line just placed is kept, and the rest of the message, faces included, is
				// dropped.
				return true;
			}
			rest = this.sSymbol + rest;
			// The carried tags now lead `rest`, so they are cleared to avoid adding them twice in
			// the recursive call.
			this.sSymbol = string.Empty;
			this.positionX = this.offsetX + this.labelNameWidth;
			this.positionY -= this.cellHeight;
			this.crtLineCount++;
			this.back.height += this.cellHeight;
			return this.CreateTextLabel(rest);
		}
		return false;
	}

	/// <summary>
	/// Sums glyph widths and inserts a tab before the first character that would pass
	/// `regionWidth`. Tags are skipped via `ParseSymbol`, which is why the tag stacks are reset
	/// first.
	/// </summary>
	private string CalTextBr(string text, int regionWidth, UnityEngine.Font font, int fontSize)
	{
		this.sbList["u"] = new List<string>();
		this.sbList["url"] = new List<string>();
		this.sbList["color"] = new List<string>();
		font.RequestCharactersInTexture(text, fontSize);
		float lineWidth = 0f;
		for (int length = text.Length, i = 0; i < length; i++)
		{
			if (text[i] == '\n')
			{
				continue;
			}
			if (text[i] == '[')
			{
				int start = i;
				this.ParseSymbol(text, ref i);
				if (i > start + 1)
				{
					// Steps back one because the loop increments `i` again.
					i--;
					continue;
				}
			}
			// A tag at the end of the text can move `i` to the end.
			if (i >= text.Length)
			{
				break;
			}
			CharacterInfo characterInfo;
			font.GetCharacterInfo(text[i], out characterInfo, fontSize);
			float charWidth = characterInfo.width;
			if (lineWidth + charWidth > regionWidth)
			{
				text = text.Insert(i, "\t");
				lineWidth = 0f;
			}
			else
			{
				lineWidth += charWidth;
			}
		}
		return text;
	}

	private bool CreateFace(string value)
	{
		// Wraps when the face would pass the right edge. For example, `positionX` 520 plus a face
		// width of 32 gives 552, which is over 540.
		if (this.MaxLineWidth < this.positionX + (int)this.FaceSize.x)
		{
			if (this.maxLine > 0 && this.crtLineCount >= this.maxLine)
			{
				return true;
			}
			this.positionX = this.offsetX + this.labelNameWidth;
			this.positionY -= this.cellHeight;
			this.back.height += this.cellHeight;
			this.crtLineCount++;
		}
		// Only the digits are used as the sprite name. A code with no sprite of that name in the
		// atlas is shown as plain text, as typed.
		string code = value;
		Match match = UIChatItem.faceNumRegex.Match(value);
		value = match.Value;
		int spriteIndex = UIChatItem.Prefabs.IndexOf(value);
		if (spriteIndex > -1)
		{
			GameObject faceObject;
			if (this.ReclyFace.Count > 0)
			{
				faceObject = this.ReclyFace[0];
				faceObject.SetActive(true);
				this.ReclyFace.RemoveAt(0);
			}
			else
			{
				faceObject = (ResourceManager.InstantiateObject(this.FacePrefabPath, "face", true) as GameObject);
			}
			Transform transform = faceObject.transform;
			transform.parent = this.back.transform;
			transform.localScale = new Vector3(1f, 1f, 1f);
			UIWidget widget = faceObject.GetComponent<UIWidget>();
			widget.depth = this.depth;
			if (this.useLabelDepth)
			{
				widget.depth = this.faceDepth;
			}
			else
			{
				widget.depth = this.depth;
			}
			UISprite sprite = faceObject.GetComponent<UISprite>();
			sprite.spriteName = value;
			widget.height = (int)this.FaceSize.y;
			widget.width = (int)this.FaceSize.x;
			widget.pivot = UIWidget.Pivot.TopLeft;
			this.RecordCreate(faceObject);
			transform.localPosition = new Vector3(this.positionX, this.positionY, 0f);
			// Face "100" is drawn 24 by 24 and raised by 2. It also sets `NotAdjust`, which
			// removes the face offset for every line of this item.
			if (value == "100")
			{
				widget.width = 24;
				widget.height = 24;
				transform.localPosition = new Vector3(this.positionX, this.positionY + 2, 0f);
				this.NotAdjust = true;
			}
			this.positionX += widget.width;
			this.labelLenth += widget.width;
			return false;
		}
		return this.CreateTextLabel(code);
	}

	/// <summary>
	/// Voice items start their first line lower and have a taller background.
	/// </summary>
	private void Reset()
	{
		this.positionX = this.offsetX;
		this.positionY = this.offsety;
		this.back.height = this.cellHeight;
		if (this.isYuYing)
		{
			this.positionY = -42;
			this.back.height += 39;
		}
		this.labelLenth = 0;
		this.labelNameWidth = 0;
		this.sSymbol = string.Empty;
		UIChatItem.list.Clear();
	}

	/// <summary>
	/// Deactivates every child of the background and pools those named "label" or "face"; other
	/// children stay hidden but are not reused.
	/// </summary>
	public void ClearLabAndFace()
	{
		this.ReclyFace = new List<GameObject>();
		this.ReclyLabel = new List<GameObject>();
		Transform transform = this.back.transform;
		int childCount = transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = transform.GetChild(i);
			GameObject childObject = child.gameObject;
			childObject.SetActive(false);
			child.localPosition = new Vector3(0f, 0f, 0f);
			this.back.height = 1;
			string childName = childObject.name;
			if (childName == "label")
			{
				this.ReclyLabel.Add(childObject);
			}
			else if (childName == "face")
			{
				this.ReclyFace.Add(childObject);
			}
		}
		// Leaves `sbList` with no keys until `StripSymbols` or `CalTextBr` recreates them.
		this.sbList = new Dictionary<string, List<string>>();
		this.line2LabOrFace = new Dictionary<int, List<GameObject>>();
		this.NotAdjust = false;
		this.crtLineCount = 1;
	}
}

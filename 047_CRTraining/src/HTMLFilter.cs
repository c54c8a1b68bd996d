/*
 * Builds HTML fragments for displaying templates, shortcuts, titles and previews of a template's
 * expansion, by wrapping text in inline-styled tags. Small private helpers (tag, font, span, img,
 * td, tr) return strings that callers nest inside one another. The public overrides combine these
 * helpers into table rows, and the template and shortcut rows share a six-cell layout: content
 * cells alternate with 10-pixel spacer cells. GetTable, table and tableWide all number tables from
 * one shared counter, which restarts only when ResetTableID is called. Expansion previews are
 * escaped as XML first, and their «...» markers are then replaced by images or coloured spans.
 */
using DevExpress.SolriNex.Core;
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
namespace CR_Training{
	public class HTMLFilter:TextFormatter{
		/// <summary>
		/// Size on the HTML 1–7 font scale, used by NextChar for the character the user types next.
		/// </summary>
		const int INT_NextTemplateCharacterSize = 3;
		const string STR_ArialBlack = "Arial Black";
		/// <summary>
		/// The escaped forms go into generated HTML. The raw « » forms are searched for in field
		/// text and used to build an expression for Strings.Expand.
		/// </summary>
		const string STR_LeftAngleHtml = "&laquo;";
		const string STR_RightAngleHtml = "&raquo;";
		const string STR_LeftAngle = "«";
		const string STR_RightAngle = "»";
		/// <summary>
		/// Written into each table as id="tableN", then incremented by every table builder.
		/// </summary>
		int _TableID;
		/// <summary>
		/// Set once by the constructor. Every sized img helper prefixes image names with it.
		/// </summary>
		string _ImagesFolder;
		/// <summary>
		/// 700 is the CSS numeric weight for bold.
		/// </summary>
		int _ReadyToExpandFontWeight = 700;
		/// <summary>
		/// Title and subtitle sizes use the HTML 1–7 font scale.
		/// </summary>
		int _TitleSize = 4;
		int _SubTitleSize = 3;
		/// <summary>
		/// GetColorString writes each of these colours as #RRGGBB and drops alpha.
		/// </summary>
		Color _TitleColor = Color.FromArgb(68, 121, 208);
		Color _SubTitleColor = Color.FromArgb(95, 143, 217);
		Color _BodyColor = Color.FromArgb(46, 60, 137);
		Color _ShortcutColor = Color.FromArgb(46, 60, 137);
		Color _ShortcutPlusColor = Color.FromArgb(135, 149, 217);
		Color _HighlightLetterColor = Color.FromArgb(204, 0, 0);
		Color _TypeNameColor = Color.FromArgb(0x3e, 0x3e, 0x3e);

		Color _CommentColor = Color.FromArgb(0x57, 0x7d, 0xbd);
		Color _ReadyToExpandBackgroundColor = Color.FromArgb(225, 255, 243);
		Color _ReadyToExpandForegroundColor = Color.FromArgb(46, 137, 101);
		Color _DotDotDotColor = Color.FromArgb(128, 128, 128);
		Color _RunHintBorderColor = Color.FromArgb(133, 214, 182);
		Color _RunHintBackgroundColor = Color.FromArgb(255, 255, 255);
		Color _FieldBackgroundColor = Color.FromArgb(255, 237, 193);
		Color _LinkBackgroundColor = Color.FromArgb(188, 254, 193);
		/// <summary>
		/// The images folder is set here, before any markup is built, because the sized img helpers
		/// combine every image name with it.
		/// </summary>
		public HTMLFilter(): base(){
			SetImagesFolder();
		}
		string GetImageFileName(string imageName){
			return Path.Combine(_ImagesFolder, imageName);
		}
		/// <summary>
		/// Text is inserted unescaped, so callers must pass text that is already valid HTML.
		/// </summary>
		string tag(string tag, string text){
			return "<" + tag + ">" + text + "</" + tag + ">";
		}
		/// <summary>
		/// Attributes are inserted verbatim after a single space, so callers supply complete
		/// name="value" pairs.
		/// </summary>
		string tag(string tag, string attributes, string text){
			return "<" + tag + " " + attributes + ">" + text + "</" + tag + ">";
		}
		/// <summary>
		/// Writes each channel as two uppercase hex digits. For example, (68, 121, 208) becomes
		/// "#4479D0".
		/// </summary>
		string GetColorString(Color color){
			return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
		}
		string body(string text){
			return tag("body", text);
		}
		string font(string text, Color color){
			return tag("font", String.Format("color=\"{0}\"", GetColorString(color)), text);
		}
		string font(string text, int size){
			return tag("font", string.Format("size=\"{0}\"", size), text);
		}
		string font(string text, string face){
			return tag("font", string.Format("face=\"{0}\"", face), text);
		}
		string font(string text, string face, Color color){
			return tag("font", string.Format("color=\"{0}\" face=\"{1}\"", GetColorString(color), face), text);
		}
		string font(string text, int size, Color color){
			return tag("font", string.Format("size=\"{0}\" color=\"{1}\"", size, GetColorString(color)), text);
		}
		string img(string imageName, int width, int height){
			return string.Format("<img border=\"0\" src=\"{0}\" width=\"{1}\" height=\"{2}\">", GetImageFileName(imageName), width, height);
		}
		string img(string imageName){
			return string.Format("<img border=\"0\" src=\"{0}\">", imageName);
		}
		string imgMiddle(string imageName, int width, int height){
			return string.Format("<img border=\"0\" src=\"{0}\" width=\"{1}\" height=\"{2}\" align=\"middle\">", GetImageFileName(imageName), width, height);
		}
		string imgTextTop(string imageName, int width, int height){
			return string.Format("<img border=\"0\" src=\"{0}\" width=\"{1}\" height=\"{2}\" align=\"texttop\">", GetImageFileName(imageName), width, height);
		}
		string html(string text){
			return tag("html", text);
		}
		string b(string text){
			return tag("b", text);
		}
		string p(string text){
			return tag("p", text);
		}
		string pRight(string text){
			return tag("p", "align=\"right\"", text);
		}
		string pLeft(string text){
			return tag("p", "align=\"left\"", text);
		}
		string span(string text, Color backgroundColor, int fontWeight){
			return string.Format("<span style=\"background-color: {0}; font-weight:{1}\">{2}</span>", GetColorString(backgroundColor), fontWeight, text);
		}
		string span(string text, Color backgroundColor){
			return string.Format("<span style=\"background-color: {0}\">{1}</span>", GetColorString(backgroundColor), text);
		}
		/// <summary>
		/// Each call uses up one ID, so table IDs stay distinct within a page until ResetTableID
		/// runs.
		/// </summary>
		public override string GetTable(string text){
			string attributes = string.Format("border=\"0\" cellspacing=\"0\" id=\"table{0}\"", _TableID);
			_TableID++;
			return tag("table", attributes, text);
		}
		/// <summary>
		/// Setting bgcolor on the table together with a cellspacing of at least 1 lets the table
		/// colour show between cells as a coloured border.
		/// </summary>
		public string table(string text, int cellpadding, int cellspacing, Color backgroundColor){
			string attributes = "border=\"0\" bgcolor=\"" + GetColorString(backgroundColor) + "\" cellpadding=\"" + cellpadding.ToString() + "\" cellspacing=\"" + cellspacing.ToString() + "\" id=\"table" + _TableID + "\"";
			_TableID++;
			return tag("table", attributes, text);
		}
		public override void ResetTableID(){
			_TableID = 0;
		}
		string tableWide(string text){
			string attributes = string.Format("border=\"0\" cellspacing=\"0\" id=\"table{0}\" width=\"100%\"", _TableID);
			_TableID++;
			return tag("table", attributes, text);
		}
		string td(string text){
			return tag("td", text);
		}
		string td(string text, int width){
			return tag("td", string.Format("width=\"{0}\"", width), text);
		}

		string td(string text, Color backColor, int colSpan){
			return tag("td", string.Format("bgcolor=\"{0}\" colspan=\"{1}\"", GetColorString(backColor), colSpan.ToString()), text);
		}

		string td(string text, Color backColor){
			return tag("td", string.Format("bgcolor=\"{0}\"", GetColorString(backColor)), text);
		}
		string tdNoWrap(string text){
			return tag("td", "nowrap", text);
		}
		string tdNoWrap(string text, Color backColor){
			return tag("td", string.Format("bgcolor=\"{0}\" nowrap", GetColorString(backColor)), text);
		}
		/// <summary>
		/// Spacer column, 10 pixels wide, used between content cells in every row layout.
		/// </summary>
		string td10(string text){
			return td(text, 10);
		}
		string tr(string text){
			return tag("tr", text);
		}
		string pre(string text){
			return tag("pre", "style=\"margin-bottom: 0\"", text);
		}
		string gt{
			get{
				return "&gt;";
			}
		}
		string lt{
			get{
				return "&lt;";
			}
		}
		/// <summary>
		/// Six cells, with 10-pixel spacers alternating with blank cells, matching the column
		/// layout of the template and shortcut rows.
		/// </summary>
		public override string LastRowOfTable{
			get{
				return tr(empty + tdEmpty + empty + tdEmpty + empty + tdEmpty);
			}
		}
		/// <summary>
		/// Cells hold a non-breaking space rather than nothing, so HTML renderers still draw empty
		/// cells.
		/// </summary>
		string nbsp{
			get{
				return "&nbsp;";
			}
		}
		string empty{
			get{
				return td10(nbsp);
			}
		}
		string tdEmpty{
			get{
				return td(nbsp);
			}
		}
		public override string LightGrayOr{
			get{
				return font(" or ", _DotDotDotColor);
			}
		}
		/// <summary>
		/// Returns the text before the first '(' or, when there is none, the whole string. For
		/// example, "Paste(x)" gives "Paste".
		/// </summary>
		string ExtractCommandName(string contents){
			string result = contents;
			int parenPos = contents.IndexOf("(");
			if(parenPos > -1){
				result = contents.Substring(0, parenPos);
			}
			return result;
		}
		/// <summary>
		/// Catch-all for any «...» command that no earlier replacement consumed: it is shown in red
		/// between escaped angle quotes.
		/// </summary>
		string ReplaceTextCommand(string contents){
			return font(STR_LeftAngleHtml + contents + STR_RightAngleHtml, Color.Red);
		}
		/// <summary>
		/// Receives the text between «FieldStart and «FieldEnd». Everything up to and including the
		/// first » (the rest of the opening marker) is dropped, so "(x)»abc" becomes "abc". If
		/// nothing remains, the empty-field image is shown. Links are replaced before this runs, so
		/// a remainder wrapped entirely in a link-coloured span is unwrapped and shown in field
		/// colour only.
		/// </summary>
		string ReplaceFieldStart(string contents){
			int indexOfFieldEnd = contents.IndexOf(STR_RightAngle);
			if(indexOfFieldEnd >= 0){
				if(indexOfFieldEnd >= contents.Length - 1)
					contents = string.Empty;
				else
					contents = contents.Substring(indexOfFieldEnd + 1);
			}
			if(contents == string.Empty)
				return imgTextTop("EmptyField.gif", 5, 17);
			string firstPart = "<span style=\"background-color: " + GetColorString(_LinkBackgroundColor) + "\">";
			string lastPart = "</span>";
			if(contents.StartsWith(firstPart) && contents.EndsWith(lastPart))
				contents = contents.Substring(firstPart.Length, contents.Length - firstPart.Length - lastPart.Length);
			return span(contents, _FieldBackgroundColor);
		}
		/// <summary>
		/// Strips one surrounding &amp;quot; pair (6 characters each side) when the text is longer
		/// than 12, then keeps the text before the first comma. For links, the parameter between
		/// the first and second commas is used as the command in «?cmd(contents)». For example,
		/// "Name,Upper,x" expands «?Upper(Name)». Without a second comma nothing is expanded. If
		/// expansion throws, the plain name is kept. A leading comma or empty text gives the
		/// placeholder image.
		/// </summary>
		string ReplaceLinkOrField(string contents, string imageFileName, Color backgroundColor, bool isLink){
			if(contents.StartsWith("&quot;") && contents.EndsWith("&quot;") && contents.Length > 12)
				contents = contents.Substring(6, contents.Length - 12);
			int commaPos = contents.IndexOf(",");
			if(commaPos > 0){
				string parameterText = string.Empty;
				if(commaPos < contents.Length)
					parameterText = contents.Substring(commaPos + 1);
				contents = contents.Substring(0, commaPos);
				if(isLink){
					int commaPos2 = parameterText.IndexOf(",");
					if(commaPos2 > 0){
						string parameterText2 = parameterText.Substring(0, commaPos2);
						if(!SolriNex.StrUtil.IsNullOrEmpty(parameterText2)){
							try{
								contents = SolriNex.Strings.Expand(STR_LeftAngle + "?" + parameterText2 + "(" + contents + ")" + STR_RightAngle);
							}
							catch{
							}
						}
					}
				}
			}
			else if(commaPos == 0)
				contents = string.Empty;
			if(contents == string.Empty)
				return imgTextTop(imageFileName, 5, 17);
			return span(contents, backgroundColor);
		}
		string ReplaceField(string contents){
			return ReplaceLinkOrField(contents, "EmptyField.gif", _FieldBackgroundColor, false);
		}
		string ReplaceLink(string contents){
			return ReplaceLinkOrField(contents, "EmptyLink.gif", _LinkBackgroundColor, true);
		}
		/// <summary>
		/// One tab is rendered as TabSize spaces.
		/// </summary>
		string TabAsSpaces{
			get{
				return new string(' ', TabSize);
			}
		}
		/// <summary>
		/// Uses the active document's tab size, or 2 when no document is active.
		/// </summary>
		int TabSize{
			get{
				const int DEFAULT_TAB_SIZE = 2;
				int result = DEFAULT_TAB_SIZE;
				Document document = SolriNex.Documents.ActiveTextDocument;
				if(document != null){
					result = document.TabSize;
				}
				return result;
			}
		}
		/// <summary>
		/// The order of steps matters. XML escaping runs first, so tags inserted later are not
		/// escaped. Specific markers become images next. The catch-all «...» replacement runs last,
		/// so it sees only commands that no earlier step consumed.
		/// </summary>
		string FormatExpansionForHTML(string text){
			text = SolriNex.StrUtil.TextToXML(text);
			text = text.Replace("«Marker»", imgTextTop("BlueMarker.gif", 9, 15));
			text = text.Replace("«HardMarker»", imgTextTop("RedMarker.gif", 9, 15));
			// An explicit caret takes precedence: the soft caret is drawn only when no «Cursor» or
			// «Caret» is present, and otherwise it is removed.
			if(text.IndexOf("«Cursor»") >= 0 || text.IndexOf("«Caret»") >= 0){
				text = text.Replace("«Cursor»", imgTextTop("Caret.gif", 13, 15));
				text = text.Replace("«Caret»", imgTextTop("Caret.gif", 13, 15));
				text = text.Replace("«SoftCaret»", String.Empty);
			}
			else
				text = text.Replace("«SoftCaret»", imgTextTop("Caret.gif", 13, 15));
			// The same precedence as for the caret: a soft anchor is drawn only when there is no
			// «BlockAnchor».
			if(text.IndexOf("«BlockAnchor»") >= 0){
				text = text.Replace("«BlockAnchor»", imgTextTop("Anchor.gif", 13, 15));
				text = text.Replace("«SoftAnchor»", String.Empty);
			}
			else
				text = text.Replace("«SoftAnchor»", imgTextTop("Anchor.gif", 13, 15));
			text = text.Replace("«Paste»", imgTextTop("Paste.gif", 12, 15));
			// The pattern uses &quot; because the quotes were already escaped by the XML step.
			text = text.Replace("«DeleteRight(&quot;]&quot;)»", String.Empty);
			text = text.Replace("«Target»", imgTextTop("Target.gif", 7, 17));
			// We must do the tab replacement before replacing the field with an image or we'll end up with a «50:nbsp» field.
			text = text.Replace("\t", TabAsSpaces);
			text = text.Replace("«Field»", imgTextTop("EmptyField.gif", 5, 17));
			// Links are replaced before «FieldStart», so ReplaceFieldStart can find and unwrap
			// their spans.
			text = SolriNex.StrUtil.ReplaceInnerText(text, "«Link(", ")»", new ReplaceTextDelegate(ReplaceLink));
			text = SolriNex.StrUtil.ReplaceInnerText(text, "«TypeLink(", ")»", new ReplaceTextDelegate(ReplaceLink));
			text = SolriNex.StrUtil.ReplaceInnerText(text, "«FieldStart", "«FieldEnd»", new ReplaceTextDelegate(ReplaceFieldStart));
			text = SolriNex.StrUtil.ReplaceInnerText(text, "«Field(", ")»", new ReplaceTextDelegate(ReplaceField));             
			text = SolriNex.StrUtil.ReplaceInnerText(text, "«", "»", new ReplaceTextDelegate(ReplaceTextCommand));
			return text;
		}
		/// <summary>
		/// The images folder is the Images\SolriNex subfolder of the install path.
		/// </summary>
		void SetImagesFolder(){
			const string IMAGES_FOLDER = @"Images\SolriNex";
			string rootFolder = SolriNex.Options.Paths.InstallPath;
			_ImagesFolder = Path.Combine(rootFolder, IMAGES_FOLDER);
		}
		/// <summary>
		/// Bold text on a pale green background, inside a size-4 green font.
		/// </summary>
		public string ReadyToExpand(string text){
			return font(span(text, _ReadyToExpandBackgroundColor, _ReadyToExpandFontWeight), 4, _ReadyToExpandForegroundColor);
		}
		public string TextEnteredSoFar(string textEnteredSoFar){
			return font(textEnteredSoFar, Color.FromArgb(128, 128, 128));
		}
		public string BodyStyle(string text){
			return p(font(text, _BodyColor));
		}
		/// <summary>
		/// A one-key row is a verb row without the trailing dots.
		/// </summary>
		public override string GetOneKeyTemplateRow(string template, string leftText, string category){
			return GetTemplateVerbRow(template, leftText, false, category);
		}                                        
		/// <summary>
		/// The play icon appears only when leftText equals the whole template and no dots are
		/// shown; otherwise a spacer takes its place. The category is highlighted using the
		/// template's letters as the mnemonic.
		/// </summary>
		public override string GetTemplateVerbRow(string template, string leftText, bool showDotDot, string category){
			string dotDot = string.Empty;
			if(showDotDot)
				dotDot = TypeDotDotDot;
			string leftImage;
			if(leftText == template && !showDotDot)
				leftImage = td10(PlayTemplate);
			else
				leftImage = empty;
			return tr(leftImage + td(NextChar(template) + dotDot) + empty + td(Highlight(category, template)) + empty + empty);

		}
		/// <summary>
		/// Returns null when the command has no bindings. If any binding is a single character,
		/// only the first such binding is returned, unformatted. Otherwise every binding is
		/// formatted and joined with a grey " or ".
		/// </summary>
		string GetKeyBinding(string commandName){
			NameValueCollection keyBindings = SolriNex.Key.GetAllBindings(commandName);
			StringCollection shorcuts = new StringCollection();
			if(keyBindings == null || keyBindings.Count == 0)
				return null;
			bool foundPlainBinding = false;
			if(keyBindings.Count > 0){
				for(int i = 0; i < keyBindings.Count; i++){
					string shortcut = keyBindings.GetKey(i);
					if(shortcut != null && shortcut.Length == 1){
						foundPlainBinding = true;
						shorcuts.Add(shortcut);
						break;
					}
				}
			}
			if(!foundPlainBinding){
				for(int i = 0; i < keyBindings.Count; i++){
					shorcuts.Add(ShortcutFormat(keyBindings.GetKey(i)));
				}
			}
			return SolriNex.StrUtil.SeparateValues(shorcuts, LightGrayOr, false);
		}
		/// <summary>
		/// Returns an empty string instead of a row when the command has no key bindings.
		/// </summary>
		public override string ShortcutsRow(string command, string description){
			string keyBindingString = GetKeyBinding(command);
			if(keyBindingString == null)
				return string.Empty;
			else
				return ExplicitShortcutRow(keyBindingString, description);
		}
		/// <summary>
		/// Splits on '+', shows each key in bold, and puts a pale plus between keys. A trailing '+'
		/// is the plus key itself, so it is removed before splitting and appended in bold. For
		/// example, "Ctrl++" becomes Ctrl, then a pale +, then an empty part, then a bold +.
		/// </summary>
		public override string ShortcutFormat(string shortcut){
			if(SolriNex.StrUtil.IsNullOrEmpty(shortcut))
				return string.Empty;
			string plusExtra = string.Empty;
			if(shortcut.EndsWith("+")){
				plusExtra = "+";
				shortcut = shortcut.Remove(shortcut.Length - 1, 1);
			}
			string[] shorcutParts = shortcut.Split('+');
			string result = string.Empty;
			for(int i = 0; i < shorcutParts.Length; i++){
				result += font(b(shorcutParts[i]), _ShortcutColor);
				if(i < shorcutParts.Length - 1)
					result += font("+", _ShortcutPlusColor);
			}
			if(plusExtra != string.Empty)
				result += font(b(plusExtra), _ShortcutColor);
			return result;
		}
		public override string ExplicitShortcutRow(string shortcut, string description){
			return tr(empty + tdNoWrap(shortcut) + empty + tdNoWrap(description) + empty + empty);
		}
		public string ExpansionRow(string template, string shortExpansionDescription){
			return tr(td10(PlayTemplate) + td(ReadyToExpand(template)) + empty + td(shortExpansionDescription) + empty + empty);
		}
		public string AvailableGenericTemplateRow(string templateTextSoFar, string generic, string genericMnemonic, string arg1, string arg1Mnemonic){
			return tr(empty + td(TextEnteredSoFar(templateTextSoFar) + NextChar(arg1Mnemonic)) + empty + td(HighlightGenericOneArg(generic, genericMnemonic, arg1, arg1Mnemonic)) + empty + tdEmpty);
		}
		public string AvailableGenericTemplateRow(string templateTextSoFar, string generic, string genericMnemonic, string arg1, string arg1Mnemonic, string arg2, string arg2Mnemonic){
			return tr(empty + td(TextEnteredSoFar(templateTextSoFar) + NextChar(arg1Mnemonic)) + empty + td(HighlightGenericTwoArg(generic, genericMnemonic, arg1, arg1Mnemonic, arg2, arg2Mnemonic)) + empty + tdEmpty);
		}
		/// <summary>
		/// Passes an empty description on to the three-argument overload.
		/// </summary>
		string GetAvailableTemplateRow(string templateTextSoFar, string nextChar){
			string shortExpansionDescription = string.Empty;
			return GetAvailableTemplateRow(templateTextSoFar, nextChar, shortExpansionDescription);
		}
		public override string DotDotDotInParens{
			get{
				return TypeFont("(") + TypeDotDotDot + TypeFont(")");
			}
		}
		public override string DotDotDotInBraces{
			get{
				return TypeFont("{") + TypeDotDotDot + TypeFont("}");
			}
		}                          
		/// <summary>
		/// Passes an empty comment, so the last cell gets a non-breaking space.
		/// </summary>
		public override string GetAvailableTemplateRow(string templateTextSoFar, string nextChar, string shortExpansionDescription){
			string dimComment = string.Empty;
			return GetAvailableTemplateRow(templateTextSoFar, nextChar, shortExpansionDescription, dimComment);
		}
		/// <summary>
		/// An empty nextChar means the template has been typed in full, so the row shows the play
		/// icon and ready-to-expand styling. Otherwise the row shows the typed text in grey
		/// followed by the next character in bold. A null or empty comment becomes a non-breaking
		/// space.
		/// </summary>
		public override string GetAvailableTemplateRow(string templateTextSoFar, string nextChar, string shortExpansionDescription, string comment){
			string htmlComment;
			if(comment != null && comment != String.Empty)
				htmlComment = Comment(comment);
			else
				htmlComment = nbsp;
			string image;
			string description;
			if(nextChar == ""){
				image = td(PlayTemplate);
				description = tdNoWrap(ReadyToExpand(templateTextSoFar));
			}
			else{
				image = empty;
				description = tdNoWrap(TextEnteredSoFar(templateTextSoFar) + NextChar(nextChar));
			}
			return tr(image + description + empty + td(shortExpansionDescription) + empty + tdNoWrap(htmlComment));
		}
		public override string GetTitle(string text){
			return font(text, _TitleSize, _TitleColor);
		}
		public override string GetSubTitle(string text){
			return nbsp + font(text, _SubTitleSize, _SubTitleColor);
		}
		public string FontCode(string text){
			return font(text, EditorFontName);
		}
		public string FontCode(string text, Color color){
			return font(text, EditorFontName, color);
		}
		/// <summary>
		/// Compares two characters without regard to case, by converting both to upper case.
		/// </summary>
		bool CharactersMatch(char char1, char char2){
			return Char.ToUpper(char2) == Char.ToUpper(char1);
		}
		/// <summary>
		/// Marks the letters of lettersToHighlight, in order, within text. A lowercase match inside
		/// a word is held back, in case the same letter later starts a word or is a capital.
		/// Example: text "FileList" with letters "l". The 'l' at index 2 is held, and "e" is
		/// collected into late. The 'L' at index 4 then releases the held letter plainly and is
		/// highlighted itself, giving "File" followed by a highlighted "L" and "ist".
		/// </summary>
		public override string Highlight(string text, string lettersToHighlight){
			if(lettersToHighlight == null)
				return string.Empty;
			if(text == null)
				return string.Empty;
			string stillToFind = lettersToHighlight;
			string result = string.Empty;
			string late = string.Empty;
			bool lateSet = false;
			bool lastIsLetter = false;
			char cUppercase = '\0';
			char cToFind = '\0';
			string lower = text.ToLower();
			// Finds the first mnemonic letter that occurs anywhere in text. Letters before it are
			// skipped, and stillToFind keeps the mnemonic from that letter onward.
			for(int i = 0; i < stillToFind.Length; i++){
				char cOrig = stillToFind[i];
				char c = Char.ToLower(cOrig);
				int indexLower = lower.IndexOf(c);
				if(indexLower >= 0){
					cToFind = cOrig;
					if(stillToFind.Length > i + 1)
						stillToFind = stillToFind.Substring(i);
					else
						stillToFind = string.Empty;
					break;
				}
			}
			// When none of the letters occur in text, it is returned unchanged.
			if(cToFind == '\0')
				return text;
			for(int i = 0; i < text.Length; i++){
				char c = text[i];
				if(CharactersMatch(c, cToFind)){
					// A lowercase match that follows a letter is held in cUppercase, and later
					// text collects in late. A letter that was already held is flushed highlighted
					// first.
					if(Char.IsLower(c) && lastIsLetter != false){
						if(lateSet)
							result = result + HighlightLetter(cUppercase.ToString()) + late;
						cUppercase = cToFind;
						lateSet = true;
						late = "";
					}
					else{
						// A capital or word-start match resolves any held letter. The held letter
						// stays highlighted unless it is this same letter, in which case this
						// occurrence takes the highlight.
						if(lateSet){
							if(!CharactersMatch(c, cUppercase))
								result = result + HighlightLetter(cUppercase.ToString()) + late;
							else
								result += cUppercase + late;
							lateSet = false;
						}
						result += HighlightLetter(c.ToString());
					}
					// Moves on to the next mnemonic letter, or finishes when the mnemonic is used
					// up.
					if(stillToFind.Length > 1){
						stillToFind = stillToFind.Substring(1);
						cToFind = stillToFind[0];
					}
					else{
						stillToFind = string.Empty;
						cToFind = '\0';
						// With nothing held, the rest of text is appended verbatim. If a letter is
						// still held, the loop continues so that it can move to a later capital or
						// word start.
						if(lateSet)
							;
						else{
							int iPlusOne = i + 1;
							if(iPlusOne >= text.Length)
								break;
							result += text.Substring(iPlusOne);
							break;
						}
					}
				}
				else{
					// The held letter appears again as a capital or at a word start: the held copy
					// is written plainly and this one is highlighted.
					if(lateSet && CharactersMatch(c, cUppercase)){
						if(Char.IsUpper(c) || lastIsLetter == false){
							result = result + cUppercase + late + HighlightLetter(c.ToString());
							lateSet = false;
							lastIsLetter = Char.IsLetter(c);
							continue;
						}
					}
					if(lateSet)
						late += text[i];
					else
						result += text[i];
				}
				lastIsLetter = Char.IsLetter(c);
			}
			// No better position was found, so the held letter keeps its highlight.
			if(lateSet)
				result = result + HighlightLetter(cUppercase.ToString()) + late;
			return result;
		}
		public string HighlightLetter(string text){
			return font(text, _HighlightLetterColor);
		}
		public override string HighlightTypeName(string genericName, string lettersToHighlight){
			return TypeFont(Highlight(genericName, lettersToHighlight));
		}
		public string HighlightGenericOneArg(string generic, string genericMnemonic, string arg1, string arg1Mnemonic){
			// The generic name and its argument are highlighted separately, each by its own
			// mnemonic.
			return HighlightTypeName(generic, genericMnemonic) + AngleBracketsFormatted(HighlightTypeName(arg1, arg1Mnemonic));
		}
		public string HighlightGenericTwoArg(string generic, string genericMnemonic, string arg1, string arg1Mnemonic, string arg2, string arg2Mnemonic){
			return HighlightTypeName(generic, genericMnemonic) + AngleBracketsFormatted(HighlightTypeName(arg1, arg1Mnemonic) + CommaArgSeparator + HighlightTypeName(arg2, arg2Mnemonic));
		}
		public override string TypeFont(string text){
			return FontCode(text, _TypeNameColor);
		}
		public override string Comment(string comment){
			return font(comment, _CommentColor);
		}
		/// <summary>
		/// The next character to type is shown in bold at font size INT_NextTemplateCharacterSize.
		/// </summary>
		public string NextChar(string text){
			return b(font(text, INT_NextTemplateCharacterSize));
		}
		/// <summary>
		/// A one-cell blank table used as vertical spacing. It uses up a table ID.
		/// </summary>
		public string SeparatorTable{
			get{
				return GetTable(tr(td(nbsp)));
			}
		}
		string GetCommentCell(string templateName, string comment){
			return ReadyToExpand(nbsp + templateName + nbsp) + nbsp + nbsp + comment;
		}
		/// <summary>
		/// Looks up the template's expansion, then expands its string commands.
		/// </summary>
		string GetFullExpansion(string templateName, TemplateData templateData){
			string template = SolriNex.Templates.GetExpansion(templateData, templateName);
			return SolriNex.Strings.Expand(template);
		}
		/// <summary>
		/// A bordered two-row box holding the expand prompt and the template name with its message,
		/// followed by a spacer table.
		/// </summary>
		public override string SimpleReadyToExpandMessage(string templateName, string message){
			return table(
				tr(td(PlayTemplate + " Press space to expand this template.", _ReadyToExpandBackgroundColor)) +
			    tr(td(GetCommentCell(templateName, message), _RunHintBackgroundColor)), 5, 1, _RunHintBorderColor) + SeparatorTable;
		
		}
		string ReadyToExpandMessage(string template, TemplateData templateData){
			return ReadyToExpandMessage(template, templateData, null);
		}
		/// <summary>
		/// A boxed header row with the template name and an "Expansion" label, then a body row
		/// spanning both columns with the preformatted expansion. After the box come a comment
		/// table (or a tiny spacer table) and a full-width prompt table. Each of these tables uses
		/// up one table ID.
		/// </summary>
		public override string ReadyToExpandMessage(string templateName, TemplateData templateData, string comment){
			string expansion = FormatExpansionForHTML(GetFullExpansion(templateName, templateData));
			string commentCell = string.Empty;
			// The label uses the pale ready-to-expand green as its text colour, set against the
			// darker border-coloured cell.
			string expansionCell = font(" Expansion", STR_ArialBlack, _ReadyToExpandBackgroundColor);
			string templateNameLabel = pLeft(span(font(nbsp + templateName + nbsp, 4, _ReadyToExpandForegroundColor), _ReadyToExpandBackgroundColor, _ReadyToExpandFontWeight));
			string expansionLabel = pRight(expansionCell);
			string emptyRow = tr(empty);
			if(!SolriNex.StrUtil.IsNullOrEmpty(comment))
				commentCell = GetTable(tr(td("<p style=\"margin-bottom: 10px\">" + font(nbsp + comment, Color.FromArgb(27, 82, 60)))));
			else
				commentCell = GetTable(tr(td10(font(nbsp, 1))));
			
			return
				table(
					tr(tdNoWrap(templateNameLabel, _RunHintBorderColor) + td(expansionLabel, _RunHintBorderColor)) +
				    tr(td(pre(expansion), _RunHintBackgroundColor, 2)),
					5, 1, _RunHintBorderColor
			) + commentCell + tableWide(
					tr(td(PlayTemplate + font(" Press space to expand this template.", _ReadyToExpandForegroundColor), _ReadyToExpandBackgroundColor)) +
			    emptyRow);
		
		}
		public override string CommaArgSeparator{
			get{
				return ","+nbsp;
			}
		}
		/// <summary>
		/// Uses parentheses when the current language is Basic and escaped angle brackets
		/// otherwise, all styled as type text.
		/// </summary>
		public override string AngleBracketsFormatted(string text){
			if(SolriNex.Language.IsBasic)
				return TypeFont("(") + text + TypeFont(")");
			else
				return TypeFont(lt) + text + TypeFont(gt);
		}
		/// <summary>
		/// Always uses escaped angle brackets, with no type styling.
		/// </summary>
		public override string AngleBracketsSimple(string text){
			return lt + text + gt;
		}
		string EmptyAngleBracketsFormatted{
			get{
				return AngleBracketsFormatted(TypeDotDotDot);
			}
		}
		string EmptyAngleBracketsSimple{
			get{
				return AngleBracketsSimple(TypeDotDotDot);
			}
		}
		string PlayTemplate{
			get{
				return img("PlayTemplate.png", 10, 14);
			}
		}
		public override string TypeDotDotDot{
			get{
				return font("...", _DotDotDotColor);
			}
		}
		public string Page(string text){
			return html(body(text));
		}
		/// <summary>
		/// The title and body text are placed in separate paragraphs inside a full html/body page.
		/// </summary>
		public override string Page(string title, string bodyText){
			return html(body(p(GetTitle(title)) + BodyStyle(bodyText)));
		}
	}
}

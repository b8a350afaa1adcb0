using UnityEngine;
using System;
using System.Collections.Generic;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Renders the target's text with a TextMesh, wraps it by hand to the window width, and keeps a
	/// per-character hit map for turning a click into a string index.
	/// </summary>
	public class cuiTextWindowAnchor_Unity3_3DOrtho : cuiWindowAnchor_Unity3DOrtho
	{
		#region SIZING MODE
		public enum ScaleText
		{
			WIDTH,
			HEIGHT,
			AREA
		} // end: ScaleText

		public static ScaleText ScaleTextBy = ScaleText.WIDTH;
		#endregion

		#region CONSTRUCTOR
		protected TextMesh textmesh = null;
		private Vector2i prevSize = new Vector2i();
		protected cuiAnchoredTextWindow target = null;

		/// <summary>
		/// Generate a new TextWindow 
		/// </summary>
		/// <param name="target">cuiAnchoredTextWindow is the shared model.  </param>
		public cuiTextWindowAnchor_Unity3_3DOrtho(cuiAnchoredTextWindow target)
			: base(target)
		{
			// Defaults for when no window manager exists yet; onParentChange recomputes them
			// later.
			float scaleY = 0.1f;
			float scaleX = 1f;
			if(cuiWindowManager_Unity.get() != null){
				cuiViewport viewport  = cuiWindowManager_Unity.get().getViewport();
				recalcTextScaleFactor(viewport.DPI);
				// At 768 rows scaleY is 8/768, about 0.0104. scaleX also multiplies by the screen
				// aspect: a 1024x768 screen gives 8*1.333/1024, about 0.0104.
				scaleY = 8f / viewport.Resolution.y;
				scaleX = (8f * ((float)viewport.ScreenSize.x/(float)(viewport.ScreenSize.y) / (float)viewport.Resolution.x));
			}
			textmesh = (TextMesh) windowGeometry.AddComponent(typeof(TextMesh));
			windowGeometry.transform.localScale = new Vector3(scaleX, scaleY,1);
			this.renderer.material.color = Color.white; // this is the font color
			
			Font f = (Font)Resources.Load("CastleResources/Fonts/Arial", typeof(Font));
			if ( f != null)
			{
				textmesh.font = f;
				this.renderer.material = f.material;
				this.renderer.material.shader = caMaterialPool.loadFontShader();
			}
			
			this.Target = target;
			
			UpdateReformatText = true;
			sendUpdateRequest();
		} // end: cuiTextWindowAnchor_Unity3_3DOrtho
		#endregion

		#region SETUP
		/// <summary>
		/// Recalculates the font scale from the viewport resolution and dpi.
		/// </summary>
		/// <param name="dpi"></param>
		private void recalcTextScaleFactor(float dpi)
		{
			float magic = 1f;
			Vector2i res = cuiWindowManager_Unity.get().Viewport.Resolution;
			// Example: WIDTH mode with res.x 2048 gives magic 2; at 92 dpi TextScaleFactor is 2,
			// so a size-12 font becomes 24.
			if(ScaleTextBy == ScaleText.WIDTH)
				magic = res.x/1024f;
			else if(ScaleTextBy == ScaleText.HEIGHT)
				magic = res.y/768f;
			else if(ScaleTextBy == ScaleText.AREA)
				magic = (res.y*res.x)/(1024f*768f);
			// 80 was ambiguous if rounded.  Pumped it up to 92
			// Font sizes, and anti-aliaing would not resolve as cleanly
			TextScaleFactor = magic/92f * dpi;
			// Line spacing grows linearly with vertical resolution: 768 rows give about 0.7957,
			// 1080 rows about 0.7986.
			LineScaler = 9.174311e-06f * res.y + 0.7886422f;
		} // end: recalcTextScaleFactor

		private float TextScaleFactor = 0.013586956f * Screen.dpi;

		private float LineScaler = 0.793f;


		public virtual int getRequiredHeight()
		{
			// Reformat lazily when non-empty text has no lines yet or a reformat is pending. A
			// tenth of the style line height is added as padding: 3 lines, lineHeight 20,
			// LineScaler 0.8 gives 48+2 = 50.
			if (stringLines.Count == 0 	&& sourceText != string.Empty
				|| UpdateReformatText)
			{
				UpdateReformatText = false;
				formatText(sourceText);
			}
			
			return (int)(stringLines.Count*getLineHeight() + (style.lineHeight*0.1f) );
		}

		public float getLineHeight()
		{
			return  style.lineHeight * LineScaler;
		} // end: getLineHeight
		private float scaleY = 0.1f;
		
		public virtual int getRequiredWidth()
		{
			if(style == null) return -1;
			float h,w;
			style.CalcMinMaxWidth(new GUIContent(Target.DrawValue), out w, out h );
			// HorizontalScaler turns GUIStyle widths into TextMesh widths. Wrapping and the hit
			// map use the same factor, so change them together.
			return (int)(w*HorizontalScaler); // we stack, no w/h swap
		}
		
		private float HorizontalScaler = 0.8f;
		#endregion
		
		#region ACCESSORS
		public int getLineCount()
		{
			return (stringLines.Count);
		}

		// INTERACTION: 
		public UnityEngine.GUIStyle getStyle() { return style; }
			
		public virtual int returnStringIndex(Vector2i pt)
		{
			// Line from the vertical offset in the window; points outside the laid-out lines
			// return index 0.
			int line = (int) ((pt.y - Target.getScreenPos().y)/getLineHeight());
			int index = 0;
			if(line < 0 || line >= collisionMap.Count) return index;
			CharacterCollision c = findCharacter(pt, target.getScreenPos(), collisionMap[line]);
			if( c!= null){
				index = c.index;
			}
			return index;
		}
		#endregion
		
		#region COLLISION DEBUG
		public void drawDebug()
		{
			for (int i = 0; i < collisionMap.Count; i++)
			{
				foreach(CharacterCollision c in collisionMap[i]){
					GUI.Box( new Rect(target.getScreenPos().x+c.rect.x, target.getScreenPos().y+c.rect.y, c.rect.width, c.rect.height), ""+c.ch);
					
				}
			}
		} // end: DrawDebugs
		#endregion
		
		#region UPDATE CYCLE
		public override void update()
		{
			base.update();
			
			if(RenderEnable && UpdateReformatText)
			{
				formatText(sourceText);
				UpdateReformatText = false;
			} // end: if UpdateReformatText
		} // end: update
		#endregion
	
		#region TEXT
		/// <summary>
		/// Setup to only accept text events.  
		/// sets up updating the formatted text value.
		/// </summary>
		public void setText(dtTextInterface text)
		{
			// Unhook the old text source before replacing it.
			if(this.text != null)
			{
				this.text.OnValueChange -= updateTextValue;
			} 
			
			this.text = text;
			
			if(text != null)
			{
				// Push the current value at once, not just on the next change.
				updateTextValue(this.text.Value);
				this.text.OnValueChange += updateTextValue;
			}
		}  // end: setText
		#endregion
		
		#region FONT
		public void setFont(dtFontInterface font)
		{
			if(font != null)
			{
				this.style = font.UnityStyle;
				// Size depends on TextScaleFactor, so recalcTextScaleFactor must run first, as
				// onParentChange does.
				this.style.fontSize = (int) (font.getSize()*TextScaleFactor);
				textmesh.font = style.font;
				
				textmesh.fontSize = style.fontSize;
				textmesh.fontStyle = style.fontStyle;
				

				if(font.getHorAlign() == "left") textmesh.alignment = TextAlignment.Left;
				if(font.getHorAlign() == "center") textmesh.alignment = TextAlignment.Center;
				if(font.getHorAlign() == "right") textmesh.alignment = TextAlignment.Right;

				if(font.getVertAlign() == "upper")
				{
					if(font.getHorAlign() == "left") textmesh.anchor = TextAnchor.UpperLeft;
					if(font.getHorAlign() == "center") textmesh.anchor = TextAnchor.UpperCenter;
					if(font.getHorAlign() == "right") textmesh.anchor = TextAnchor.UpperRight;
				}
				if(font.getVertAlign() == "middle")
				{
					if(font.getHorAlign() == "left") textmesh.anchor = TextAnchor.MiddleLeft;
					if(font.getHorAlign() == "center") textmesh.anchor = TextAnchor.MiddleCenter;
					if(font.getHorAlign() == "right") textmesh.anchor = TextAnchor.MiddleRight;
				}
				if(font.getVertAlign() == "lower")
				{
					if(font.getHorAlign() == "left") textmesh.anchor = TextAnchor.LowerLeft;
					if(font.getHorAlign() == "center") textmesh.anchor = TextAnchor.LowerCenter;
					if(font.getHorAlign() == "right") textmesh.anchor = TextAnchor.LowerRight;
				}
				if(style.font != null)
				{
					this.renderer.material = style.font.material;
					this.renderer.material.shader = caMaterialPool.loadFontShader();
					this.renderer.material.color = style.normal.textColor;
				}
			}

			// Only a different font object triggers repositioning and a reformat; the style above
			// is applied every call.
			if(this.font != font)
			{
				this.font = font;
				RunUpdatePose();
				UpdateReformatText = true;
				sendUpdateRequest();
			}
		}
		protected UnityEngine.GUIStyle style = new UnityEngine.GUIStyle();
		#endregion

		protected dtTextInterface text = null;
		protected dtFontInterface font = null;

		/// <summary>
		/// callback for text fields, on change and mark to update. 
		/// </summary>
		protected void updateTextValue(string value)
		{
			if(sourceText != value)
			{
				sourceText = value;			// the source text to be reformated
				UpdateReformatText = true;
				sendUpdateRequest();
			} // end: not allready equal
		} // end: updateText

		#region UPDATE
		protected override void updatePosition3D()
		{
			if(target!= null && target.WindowManager!= null){

				Vector2f pt = new Vector2f(target.getScreenPos());
				dtFontInterface font = target.Font;
				if(font!= null ){
					if(font.getVertAlign() == "middle")
					{
						// Offsets mirror the TextMesh anchor: middle moves down half the window
						// plus half a line, lower a full window plus a line.
						pt.y += target.Size.y/2f;
						pt.y += getLineHeight()/2f;
					} // end: vert middle
					if(font.getVertAlign() == "lower")
					{
						pt.y += target.Size.y;
						pt.y += getLineHeight();
					} // vert lower
					if(font.getHorAlign() == "center")
					{
						pt.x += target.Size.x/2f;
					} // end: hor center
					if(font.getHorAlign() == "right")
					{
						pt.x += target.Size.x;
					}
				} 
				Vector2f pt2D = PointTo3D(pt);
				windowGeometry.transform.localPosition = new Vector3( pt2D.x, pt2D.y, GeoLocalZ );
				
			} // end: okay to update
		} // end: updatePosition
		#endregion

		#region UPDATE SIZE
		protected override void updateSize()
		{
			// don't do anything here, don't resize text windows
		} // end: updateSizw

		protected override void onParentChange(cuiWindow sender)
		{
			base.onParentChange(sender);
			if(target.WindowManager != null){
				recalcTextScaleFactor(target.WindowManager.getViewport().DPI);
				setFont(target.Font);
				cuiViewport viewport = target.WindowManager.getViewport();
				scaleY = 8f /viewport.Resolution.y;
				// Here both axes use scaleY, with no aspect term as in the constructor.
				windowGeometry.transform.localScale = new Vector3(scaleY, scaleY,1);
			} // end: window is valid
		}
		protected override void onSizeChange(cuiWindow sender)
		{
			// A null sender always forces a reformat.
			if(sender == null || prevSize != sender.Size)
			{
				UpdateReformatText = true;
				if(sender != null)
					prevSize = sender.Size;
			}
		} // end: OnSizeChange
		#endregion

		protected override void onWindowManagerChange(cuiManagedObject sender)
		{
			base.onWindowManagerChange(sender);
			// A manager change reruns the parent path so scale and font size follow the new
			// viewport.
			onParentChange((cuiWindow)sender);
		} // end: onChangeWindowManager

		#region TARGET FINALIZATION
		public cuiAnchoredTextWindow Target {
			get {
				return target;
			} // end: get
			set {
				if (target != null)	{
					target.onSetText -= setText;
					target.onSetFont -= setFont;
				} // end: if already assinged
				target = value;
				base.Target = value;
				if(target != null)	{
					target.onSetText += setText;
					target.onSetFont += setFont;
					if (target.Parent != null) {
						this.Parent = target.Parent.Anchor;
					} // end: if valid value
					this.setText(target.Text);
				} // end: if value is ok
			} // end: set
		} // end: Target
		#endregion

		protected string sourceText;			// text sent to the anchor window directly
		protected string formatedText;			// text rendered onto the window per line
		protected string fullFormatedText;		// generated formatted text

		public List<string> StringLines {
			get {
				// Returns a copy, so callers can't change the laid-out lines.
				return new List<string>(stringLines);
			}
		}
		protected List<string> stringLines = new List<string>();		// contains each string seperated by new line

		private List<List<CharacterCollision>> collisionMap = new List<List<CharacterCollision>>();		// contains each line, containing each char of each string
		protected void formatText(string unformattedText)
		{
			// Null text or zero width shows the text raw and leaves stringLines unchanged.
			if(unformattedText == null || target.Size.x == 0){
				formatedText = unformattedText;
				fullFormatedText = unformattedText;
				textmesh.text = formatedText;
				return;
			}

			stringLines.Clear();
			
			TextList words = new TextList(unformattedText); 
			
			// SOURCE: MANUAL TEXT WRAPPING
			string worker = words.textMesh;
			while( worker != string.Empty)
			{
				string mayHaveWholeStr = "";
				GUIContent guiStr = new GUIContent(mayHaveWholeStr);
				int i;
				
				bool mandatoryLine=false;
				// Width is checked before character i is appended, so the last character taken is
				// the one that first passes the width. A '\n' ends the line and is replaced by a
				// space.
				for( i = 0; i < worker.Length && style.CalcSize(guiStr).x*HorizontalScaler <= target.Size.x && !mandatoryLine; ++i)
				{
					if(worker[i] == '\n'){
						mayHaveWholeStr += ' ';
						mandatoryLine = true;
					} else {
						mayHaveWholeStr += worker[i];
						guiStr.text = mayHaveWholeStr;
					}
				} // end: for each available char fitting the fit, left to right
				
				// i includes a consumed '\n', so the newline is dropped from worker.
				worker = worker.Substring(i);
				
				if(!mandatoryLine && worker != string.Empty)
				{
					// Word wrap: the partial last word goes back to worker, e.g. "hello wor" with
					// "ld" left gives line "hello " and worker "world". With no space after index
					// 0, a long word is split mid-word.
					int index = mayHaveWholeStr.LastIndexOf(' ');
					if( index > 0 && index < mayHaveWholeStr.Length - 1 )
					{
					    string trimmerTail = mayHaveWholeStr.Substring(index+1);
					    string newHeader =  mayHaveWholeStr.Remove(index+1);
						mayHaveWholeStr = newHeader;
						worker = trimmerTail + worker;
					}
				}
				

				stringLines.Add(mayHaveWholeStr);
				
			} // end: while not exaust

			updateTextView();
			updateCollisionMap();
		} // end: formatText

		private void updateTextView()
		{

			string outValue = string.Empty;
			
			float lineN = 0;
			fullFormatedText = string.Empty;
			foreach(string line in stringLines){	// for each line to be rendered, truncate according to the window's height.
				
				lineN +=  getLineHeight() ;
				fullFormatedText += line+"\n";
				if(lineN >= 0){ // this add gives us an extra line, doesn't actually cause overflow
					// Only lines whose running bottom fits Size.y reach the TextMesh;
					// fullFormatedText keeps every line.
					if(lineN <= target.Size.y){	//  and if there is enough room to render the string
						outValue += line+"\n";			// then render, add the next line.
					} // end: render bounds
				} // end: render bounds
			} // end: for each line
					
			formatedText = outValue;
			
			textmesh.text = formatedText;
		} // end: updateTextView
		protected class TextList
		{
			public string textMesh;
			public List<TextListNode> list = new List<TextListNode>();
			public TextList(string val)
			{
				findPhrase(val);
			}
			private void findPhrase(string val)
			{
				// Splitting on '<' and '>' drops the brackets, e.g. "a<b>c" gives "a","b","c". A
				// piece counts as a tag only if it matches one of the names below.
				string[] tmp = val.Split(new char[]{'<','>'});
				int sum =0;
				for(int i = 0; i < tmp.Length; i++)
				{
					TextListNode node = new TextListNode();
					// startPos counts tag text too, so CharacterCollision.index points into the
					// tagged string, not the rendered one.
					node.startPos = sum;
					string t = tmp[i];
					// Style tags pass through to the TextMesh, which renders them, but they get no
					// collision characters.
					if(t == "b" || t=="/b"
						||t=="i" || t== "/i"
						||t.StartsWith("color=") 
						||t=="/color") 
					{
						node.collision = "";
						node.textMesh = "<"+t+">";
						node.full = "<"+t+">";
					} else if (t.StartsWith("a=") || t == "/a"){
						node.collision = "";
						node.textMesh = "";
						node.full = "<"+t+">";
					} else {
						node.collision = t;
						node.textMesh = t;
						node.full = t;
					} // end: figure out special tags:
					sum += node.full.Length;
					textMesh += node.textMesh;
					list.Add(node);
				}
				if(tmp.Length == 0)
				{
					TextListNode node = new TextListNode();
					node.startPos = 0;
					node.collision = val;
					node.textMesh = val;
					node.full = val;
					list.Add(node);
				}
			} // end: findPhrase
			public struct TextListNode
			{
				public int startPos;
				public string collision;
				public string full;
				public string textMesh;
			} // end: TextListNode
		} // end: TextList
		private class CharacterCollision
		{
			public readonly char ch;
			public readonly int index;
			public Rect rect;
			public CharacterCollision(char ch, int index, Rect rect)
			{
				this.ch = ch;
				this.index = index;	// the index of the string in which a click could be registered on the text
				this.rect = rect;
			} // end: CharaterCollision
			public bool hit(Vector2i hitScreenPt, Vector2i windowScreenPt)
			{
				Vector2i pt  = hitScreenPt+ (-1) * windowScreenPt;
				// Points are window-relative. Left and top edges are inclusive, right and bottom
				// exclusive.
				return rect.x <= (pt.x)  && (pt.x) <  rect.x+rect.width && rect.y <= (pt.y) && (pt.y) < rect.y+rect.height;
			} // end: rectHit
			public bool isRightOf(Vector2i hitScreenPt, Vector2i windowScreenPt)
			{
				Vector2i pt  = hitScreenPt+ (-1) * windowScreenPt;
				return (pt.x)  <  rect.x && rect.y <= (pt.y) && (pt.y) < rect.y+rect.height;
			} // end: rectHit
			public bool isLeftOf(Vector2i hitScreenPt, Vector2i windowScreenPt)
			{
				Vector2i pt  = hitScreenPt+ (-1) * windowScreenPt;
				return rect.x+rect.width <= (pt.x) && rect.y <= (pt.y) && (pt.y) < rect.y+rect.height;
			} // end: rectHit
			
		}

		private CharacterCollision findCharacter(Vector2i hitScreenPt, Vector2i windowScreenPt, List<CharacterCollision> stack)
		{
			if(stack.Count == 0) return null;
			if(stack.Count == 1) return stack[0];
				
			// Binary search over one line's characters in left-to-right order. A point right of
			// the middle character searches the right half, otherwise the left. A single remaining
			// character is returned even without a hit, so clicks near a line still resolve.
			int idx = stack.Count/2;
			if(stack[idx].hit(hitScreenPt, windowScreenPt)){
					return stack[idx];
			} else {
				if(stack[idx].isLeftOf(hitScreenPt, windowScreenPt) )
				{
					return findCharacter(hitScreenPt,windowScreenPt, new List<CharacterCollision>(stack.GetRange(idx+1, stack.Count-(idx+1))));
				} else {
					return findCharacter(hitScreenPt,windowScreenPt, new List<CharacterCollision>(stack.GetRange(0, idx)));
				}
				
			}
		}
		
		private bool updateReformatText = true;
		protected bool UpdateReformatText { // Makes text render update queue easier
			get{return updateReformatText;}
			set{
				// Setting true also queues an update request, so callers only set the flag.
				if(value) sendUpdateRequest();
				updateReformatText = value;
			}
		}

		protected CharacterInfo getCharacterInfo(char ch, int size, CharacterInfo[] list, FontStyle style)
		{
			foreach(CharacterInfo info in list)
				if(Convert.ToChar(info.index) == ch
					&& info.size == size
					&& info.style == style)
					return info;
			return new CharacterInfo();
		} // end: getCharacterInfo
		private void updateCollisionMap()
		{
			// remove old
			foreach(List<CharacterCollision> list in collisionMap)
			{
				list.Clear();
			}
			collisionMap.Clear();

			if(style == null || style.font == null || font == null){
				return;
			}

			float lineHeight = getLineHeight();
			float x = 0;
			float y = 0;
			float charWidth = 0, totalWidth = 0, totalHeight= 0;
			int index = 0;
			foreach(string line in stringLines)
			{
				TextList words = new TextList(line);
				List<CharacterCollision> stack = new List<CharacterCollision>();
				foreach(var node in words.list)
				{
					index = node.startPos;
					foreach(char c in node.collision)
					{
						// A character not found in the font gives a default CharacterInfo and so
						// zero width.
						CharacterInfo cInfo = getCharacterInfo(c, style.fontSize, style.font.characterInfo, style.fontStyle);
						charWidth = cInfo.width*HorizontalScaler;

						stack.Add(new CharacterCollision(c, index,
							new Rect( x,  
								y,charWidth, lineHeight )));
						x+= charWidth;
						totalWidth += charWidth;
						index++;
					}
				}

				if(font.getHorAlign() == "center"){
					// E.g. window 200 wide with a 120-wide line shifts each rectangle 40 to the
					// right.
					float offset = (target.Size.x-totalWidth)/2;//the half total of character + the half total of the line
					foreach(CharacterCollision element in stack)
					{
						element.rect.x+= offset;
					}
				}
				if(font.getHorAlign() == "right"){
					float offset = (target.Size.x - totalWidth);
					foreach(CharacterCollision element in stack)
					{
						element.rect.x+= offset;
					}
				}
				x = 0;
				totalWidth = 0;
				y += lineHeight;
				totalHeight += lineHeight;
				collisionMap.Add(stack);
			} // end: for each charater

			if(font.getVertAlign() == "middle")
			{
				// Offsets the whole block, not each line, to match the TextMesh's vertical anchor.
				float offset = (target.Size.y-totalHeight)/2f;//the half total of character + the half total of the line
				foreach(List<CharacterCollision> stack in collisionMap)
				{
					foreach(CharacterCollision element in stack)
					{
						element.rect.y+= offset; 
					}
				}
			}
			if(font.getVertAlign() == "lower")
			{
				float offset = target.Size.y-totalHeight;
				foreach(List<CharacterCollision> stack in collisionMap)
				{
					foreach(CharacterCollision element in stack)
					{
						element.rect.y+= offset;
					}
				}
			} // end: vert
		} // end: updateCollisionMap
	}
}

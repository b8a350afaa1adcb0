/*
 * Provides Unity IMGUI drawing and hit testing for a button, with static factories wrapping the
 * protected constructors. drawTexture makes the current background visible only for its own draw
 * call. drawValue draws the label with GUI.Box in the current state's font style and dims it while
 * the button is disabled. containsScreenPos narrows the base rectangle test to pixels that are not
 * fully transparent in a detection mask or background texture.
 */
using System;
using Castle.Units;
using UnityEngine;

namespace Castle
{
    public class cuiButton_Unity : cuiButton
    {
        protected cuiButton_Unity(cuiWindow parent, string name) : base(parent, name)
        {
        }

        protected cuiButton_Unity(cuiWindow parent, string val, string name) : base(parent, val, name)
        {
        }

        protected cuiButton_Unity(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
        {
        }

        public static cuiButton_Unity makeButton_Unity(cuiWindow parent)
        {
            var newCui = new cuiButton_Unity(parent, string.Empty);
            return newCui;
        }

        public static cuiButton_Unity makeButton_Unity(cuiWindow parent, string name)
        {
            var newCui = new cuiButton_Unity(parent, name);
            return newCui;
        }

        public static cuiButton_Unity makeButton_Unity(cuiWindow parent, string val, string name)
        {
            var newCui = new cuiButton_Unity(parent, val, name);
            return newCui;
        }

        public static cuiButton_Unity makeButton_Unity(cuiWindow parent, dtTextInterface text, string name)
        {
            var newCui = new cuiButton_Unity(parent, text, name);
            return newCui;
        }

        /// <summary>
        /// Show is switched on only around draw() and back off afterwards, so the background
        /// appears when this method draws it and stays hidden otherwise.
        /// </summary>
        protected override void drawTexture()
        {
            if (currentBackground != null)
            {
                currentBackground.Show = true;
                currentBackground.draw();
                currentBackground.Show = false;
            }
        }

        protected override void drawValue()
        {
            // A disabled button draws at 30% alpha; the previous alpha is saved so it can be put
            // back after the box is drawn.
            float unavailableAlpha = 0.3f;
            float lastAlpha = GUI.color.a;
            Color lastColor = GUI.color;
            if (State == ButtonState.Disabled)
            {
                lastColor.a = unavailableAlpha;
                GUI.color = lastColor;
            }
                

            Vector2i screenPos = getScreenPos();
            Rect valueRect = new Rect(screenPos.x, screenPos.y, Size.x, (float)Size.y);
            //drawing stuff
            dtFontInterface cuiTextFont = fontForState();
            // When this state has a graphic, the label uses the font's style or, without a font,
            // GUIStyle.none, so no default skin box is drawn over the graphic.
            if (graphics[State] != null)
            {
                GUIStyle attributeStyle = GUIStyle.none;
                if (cuiTextFont != null)
                {
                    attributeStyle = cuiTextFont.UnityStyle;
                }
                GUI.Box(valueRect, Value, attributeStyle);
            }
            else
            {
                if (cuiTextFont != null)
                {
                    //needed to synch selection color with font color
                    Color selectionColor = GUI.skin.settings.cursorColor;
                    GUIStyle labelStyle = cuiTextFont.UnityStyle;
                    GUI.skin.settings.cursorColor = labelStyle.normal.textColor;
                    GUI.Box(valueRect, Value, labelStyle);
                    // The skin's cursor color is restored straight after the box, so the change
                    // affects only this draw.
                    GUI.skin.settings.cursorColor = selectionColor;
                }
                else
                {
                    GUI.Box(valueRect, Value);
                }
            }
            // Only the disabled path changed GUI.color, so only that path restores the saved
            // alpha.
            if (State == ButtonState.Disabled)
            {
                lastColor.a = lastAlpha;
                GUI.color = lastColor;
            }

        }

        public override bool containsScreenPos(Vector2i point)
        {
            bool contains = base.containsScreenPos(point);
            // The pixel test runs only for points inside the base rectangle; points outside are
            // rejected without sampling.
            if (contains)
                contains = TextureOpaquePixel(point);
            return contains;
        }

        protected virtual bool TextureOpaquePixel(Vector2i position)
        {
            // A DetectionMask graphic takes precedence; the background is used only when there is
            // no mask and textureAlphaIsClickable is false. With neither texture, the whole
            // rectangle counts as clickable.
            cuiGraphicControl texture = getGraphic(ButtonState.DetectionMask);
            if (texture == null && !textureAlphaIsClickable)
                texture = currentBackground;
            if (texture == null)
                return true;
            if (texture.GetType().IsSubclassOf(typeof(cuiTexturedWindow)))
            {
                var graphic = texture as cuiTexturedWindow_Unity;
                Texture2D text = graphic.getTexture() as Texture2D;
                Vector2i graphicPos = position - graphic.getScreenPos();
                //window graphics and mouse position are offset vertically relative to each other
                Vector2 percentagePos = new Vector2((float)graphicPos.x / graphic.Size.x, 1.0f - ((float)graphicPos.y / graphic.Size.y));
                // The offset is scaled to the texture's native size with y flipped, because
                // texture rows count up from the bottom. For example, a 100x50 graphic with a
                // 200x100 texture clicked at offset (25,10) gives (0.25, 0.8) and samples near
                // pixel (50,80).
                graphicPos = new Vector2i(percentagePos.x * graphic.getNativeSize().x,
                    percentagePos.y * graphic.getNativeSize().y);
                Color c;
                try
                {
                    c = text.GetPixel(graphicPos.x, graphicPos.y);
                    // Only a pixel whose alpha is exactly 0 rejects the click; any partial alpha
                    // still counts as a hit.
                    if (c.a == 0)
                        return false;
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Your button texture probably needs to be set read/write enabled in it's import settings. Exception: " + e.ToString());
                    // When the pixel can't be read, the click is accepted so the button stays
                    // usable.
                    return true;
                }
            }
            // Graphics that aren't textured windows fall through here and count as a hit.
            return true;
        }

        public override Type getUnityType()
        {
            // Reports the base cuiButton type rather than this subclass.
            return typeof(cuiButton);
        }
    }
}

using System.Text.RegularExpressions;
using UnityEngine;

namespace Castle
{
    /// <summary>
    /// The colour half of dtFactory: reads a colour written as hex ("0x131313", "#ff9600", "ffffff80") or by name ("white", "blue").
    /// </summary>
    public partial class dtFactory
    {
        /// <summary>
        /// Reads fontColor into color; false (color untouched) when it is not a colour, e.g. a resource path.
        /// </summary>
        private static bool tryMakeColor(string fontColor, ref Color color)
        {
            if (string.IsNullOrEmpty(fontColor))
                return false;

            string str = fontColor.Trim();
            if (Regex.IsMatch(str, fullhexPattern))
            {
                color = parseColorFromHex(Regex.Match(str, hexPattern).Value);
                return true;
            }

            switch (str.ToLower())
            {
                case "black":   color = Color.black; return true;
                case "white":   color = Color.white; return true;
                case "clear":   color = Color.clear; return true;
                case "red":     color = new Color(1f, 0f, 0f, 1f); return true;
                case "green":   color = new Color(0f, 1f, 0f, 1f); return true;
                case "blue":    color = new Color(0f, 0f, 1f, 1f); return true;
                case "yellow":  color = new Color(1f, 0.92156863f, 0.015686275f, 1f); return true;
                case "cyan":    color = new Color(0f, 1f, 1f, 1f); return true;
                case "magenta": color = new Color(1f, 0f, 1f, 1f); return true;
                case "gray":
                case "grey":    color = new Color(0.5f, 0.5f, 0.5f, 1f); return true;
            }
            return false;
        }
    }
}

/*
 * Wraps another colorer and tints its per-vertex colors toward a dark or light highlight. The tint
 * eases in over time after a highlight type is set and eases back to the base colors after the
 * type is cleared. Each Update first refreshes the wrapped colorer and then blends its colors. The
 * timer adds Time.deltaTime on each call and is reset by the Type setter, which also remembers the
 * previous type so the fade-out knows which tint to leave.
 */
using UnityEngine;

public class HighlightLineColorer : LineColorer
{
    /// <summary>
    /// The enum values double as indices into highlightColors: dark is 0 and light is 1.
    /// </summary>
    public enum HighlightTypes { dark, light, none }

    Color[] highlightColors;
    LineColorer bColorer;
    HighlightTypes type;
    HighlightTypes oldType;
    float timer;
    public float timeScale;
    HighlightLineColorer(Color dark, Color light, LineColorer baseColorer) : base(dark)
    {
        bColorer = baseColorer;
        highlightColors = new Color[] { dark, light };
        type = HighlightTypes.none;
        oldType = HighlightTypes.none;
        timeScale = 1.0f;
    }

    public static HighlightLineColorer makeHighlightLineColorer(Color dark, Color light, LineColorer baseColorer)
    {
        return new HighlightLineColorer(dark, light, baseColorer);
    }

    
    public override void Update(Vector3[] verts)
    {
        if (vertColors == null || vertColors.Length != verts.Length)
            vertColors = new Color[verts.Length];

        bColorer.Update(verts);
        
        if (type != HighlightTypes.none)
        {
            // Blends from this colorer's own color of the previous call toward the tinted base
            // color. Color * Color multiplies per channel, so dark (0.5,0.5,0.5,1) over red
            // (1,0,0,1) gives (0.5,0,0,1). With timeScale 2 the blend factor reaches 1 after 0.5
            // s.
            for (int j = 0; j < vertColors.Length; j++)
                vertColors[j] = Color.Lerp(vertColors[j],highlightColors[(int)type] * bColorer.Colors[j],  timer * timeScale);
        }
        else
        {
            for (int j = 0; j < vertColors.Length; j++)
                if (oldType == HighlightTypes.dark)
                    vertColors[j] = Color.Lerp(highlightColors[0] * bColorer.Colors[j], bColorer.Colors[j],  timer * timeScale);
                else if (oldType == HighlightTypes.light)
                {
                    vertColors[j] = Color.Lerp(highlightColors[1]* bColorer.Colors[j], bColorer.Colors[j],  timer * timeScale);
                }
                else
                    vertColors[j] = bColorer.Colors[j];
        }
        timer += Time.deltaTime;
    }

    public HighlightTypes Type { 
        get { return type;}
        set { oldType = type; type = value; timer = 0; } 
    }

    public float Timer
    {
        get
        {
            return timer;
        }
        set
        {
            timer = value;
        }
    }

    public LineColorer BaseColorer
    {
        get
        {
            return bColorer;
        }
        set
        {
            bColorer = value;
        }
    }

    public override Color[] Colors
    {
        get
        {
            return vertColors;
        }
        set
        {
            vertColors = value;
            bColorer.Colors = value;
        }
    }

}

/*
 * Colors vertices in alternating pairs using the first two colors, and also stores the first color
 * as the base line color.
 */
using UnityEngine;

public class LocalGradientLineColorer : LineColorer
{
    protected Color[] cols;
    /// <summary>
    /// colors must hold at least two entries: the constructor reads colors[0], and Update reads
    /// both colors[0] and colors[1].
    /// </summary>
    protected LocalGradientLineColorer(Color[] colors) : base(colors[0])
    {
        cols = colors;
    }

    public static LocalGradientLineColorer makeLocalGradientColorer(Color[] colors)
    {
        return new LocalGradientLineColorer(colors);
    }

    public override void Update(Vector3[] verts)
    {
        if (vertColors == null || vertColors.Length != verts.Length)
            vertColors = new Color[verts.Length];
        for (int j = 0; j < vertColors.Length; j++)
        {
            HorizontalGradient(j);
        }
    }
    void HorizontalGradient(int i)
    {
        // Even indices take cols[1] and odd ones take cols[0], so six vertices come out
        // 1,0,1,0,1,0.
        if (i % 2 == 0)
        {
            vertColors[i] = cols[1];
        }
        else
            vertColors[i] = cols[0];
    }
    void VerticalGradient(int i)
    {
        if (i < (vertColors.Length / 2))
        {
            vertColors[i] = cols[1];
        }
        else
            vertColors[i] = cols[0];
    }
}

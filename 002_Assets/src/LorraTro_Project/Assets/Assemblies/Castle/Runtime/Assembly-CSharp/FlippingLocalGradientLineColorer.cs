/*
 * Colors line vertices in alternating pairs from the first two colors, like its parent, but with a
 * public flip switch that swaps which color lands on even indices; the color array is reallocated
 * whenever the vertex count changes.
 */
using UnityEngine;

public class FlippingLocalGradientLineColorer : LocalGradientLineColorer
{
    public bool flip = false;
    protected FlippingLocalGradientLineColorer(Color[] colors) : base(colors)
    {
        cols = colors;
    }

    public static new FlippingLocalGradientLineColorer makeFlippingLocalGradientColorer(Color[] colors)
    {
        return new FlippingLocalGradientLineColorer(colors);
    }

    public override void Update(Vector3[] verts)
    {
        if (vertColors == null || vertColors.Length != verts.Length)
            vertColors = new Color[verts.Length];
        for (int j = 0; j < vertColors.Length; j++)
        {
            // With flip set, index 0 gets cols[0] and index 1 gets cols[1], so four vertices come
            // out 0,1,0,1; unset, they come out 1,0,1,0.
            if (flip)
            {
                if(j%2 == 0)
                    vertColors[j] = cols[0];
                else
                    vertColors[j] = cols[1];
            }
            else
            {
                if(j%2 == 0)
                    vertColors[j] = cols[1];
                else
                    vertColors[j] = cols[0];
            }
        }

    }
}

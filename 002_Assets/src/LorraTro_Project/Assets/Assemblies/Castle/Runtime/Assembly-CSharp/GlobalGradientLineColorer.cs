/*
 * Colors each vertex by linear interpolation between two colors, according to where its x position
 * falls between two reference points.
 */
using UnityEngine;

public class GlobalGradientLineColorer : LineColorer
{
    Color[] cols;
    float[] pts;
    GlobalGradientLineColorer (Color[] colors, float[] points) : base(colors[0])
    {
        cols = colors;
        pts = points;
    }


    public static GlobalGradientLineColorer makeGlobalGradientLineColorer(Color[] color, float[] points)
    {
        return new GlobalGradientLineColorer( color, points);
    }

    public override void  Update(Vector3[] verts)
    {
        if (vertColors == null || vertColors.Length != verts.Length)
            vertColors = new Color[verts.Length];
        // Example: pts {0, 4} and x = 1 give t = 0.25; Color.Lerp clamps t to 0..1, so vertices
        // left of pts[0] take cols[0] and those right of pts[1] take cols[1].
        float range = pts[1] - pts[0];
        for (int j = 0; j < verts.Length; j++)
            vertColors[j] = Color.Lerp(cols[0], cols[1], (verts[j].x - pts[0]) / (range));

    }
}

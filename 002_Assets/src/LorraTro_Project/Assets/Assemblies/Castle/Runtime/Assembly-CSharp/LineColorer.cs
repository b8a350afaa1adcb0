/*
 * Base colorer that holds one flat color and a per-vertex color array. Subclasses override Update
 * to fill that array from vertex positions, and the LineColor setter can also repaint an attached
 * mesh directly.
 */
using UnityEngine;
public class LineColorer
{
    Color col;
    protected Color[] vertColors;
    protected Mesh _mesh;

    public LineColorer() { }
    protected LineColorer(Color color, Mesh mesh = null)
    {
        col = color;
        this.mesh = mesh;
    }

    public Color LineColor
    {
        get
        {
            return col;
        }
        set
        {
            col = value;
            // Reads the mesh's color array, overwrites every entry with the new color and assigns
            // it back, so the mesh's existing color count, not any vertex list, decides how many
            // entries are painted.
            if (mesh != null)
            {
                vertColors = mesh.colors;

                for (int i = 0; i < vertColors.Length; i++)
                    vertColors[i] = col;

                mesh.colors = vertColors;
            }
        }
    }

    public Mesh mesh
    {
        get
        {
            return _mesh;
        }
        set
        {
            _mesh = value;
        }
    }
    public static LineColorer makeLineColorer(Color color, Mesh mesh = null)
    {
        return new LineColorer(color, mesh);
    }

    public virtual void Update(Vector3[] verts = null)
    {
        if (verts != null)
        {
            // The array is reallocated only when the vertex count changes, so calls with the same
            // count reuse it.
            if (vertColors == null || vertColors.Length != verts.Length)
                vertColors = new Color[verts.Length];
            if (vertColors != null)
                for (int i = 0; i < vertColors.Length; i++)
                    vertColors[i] = col;
            
        }
        else
            Debug.LogWarning("LineColorer.Update: verts is null");      
    }

    public virtual Color[] Colors
    {
        get
        {
            return vertColors;
        }
        set
        {
            vertColors = value;
        }
    }

    public Color BaseColor
    {
        get
        {
            return col;
        }
    }
}

/*
 * Static helper that builds a plain single-color LineColorer with no mesh attached.
 */
using UnityEngine;

public class LineColorerFactory : MonoBehaviour
{
    public struct cols
    {
        Color[] col;
    }

    public cols[] linecolorers;


    void Start()
    {
        
    }

    #region public util
    public static LineColorer makeLineColorer(Color color)
    {
        return LineColorer.makeLineColorer(color);
    }
    #endregion

}

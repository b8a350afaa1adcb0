/*
 * Keeps pools of reusable float arrays and matrices indexed by size. Each pool grows on demand and
 * returns the same object whenever a size is asked for again. The two float-array pools are
 * separate so a caller can hold two arrays of the same length at once.
 */
using System.Collections.Generic;

public static class MatrixGarbageManager {
    public static Matrix tempMatrix;
    public static int[] tempIntArray;
    public static float[] tempFloatArray;

    private static List<float[]> tFA1 = new List<float[]>(10);

    /// <summary>
    /// Fills every missing slot up to size, slot i holding a float[i]. A size below 1 only logs, so
    /// 0 returns an empty array and a negative size throws from the list indexer.
    /// </summary>
    public static float[] getTempFloatArray1(int size) {
        if (size < 1) {
            UnityEngine.Debug.Log(tFA1.Count + " : " + size);
        }

        if (tFA1.Count <= size) {
            for (int i = tFA1.Count; i <= size; i++) {
                tFA1.Add(new float[i]);
            }
        }

        return tFA1[size];
    }

    private static List<float[]> tFA2 = new List<float[]>(10);

    public static float[] getTempFloatArray2(int size) {
        if (size < 1) {
            UnityEngine.Debug.Log(tFA2.Count + " : " + size);
        }

        if (tFA2.Count <= size) {
            for (int i = tFA2.Count; i <= size; i++) {
                tFA2.Add(new float[i]);
            }
        }

        return tFA2[size];
    }

    private static List<SquareMatrix> sqMs = new List<SquareMatrix>(10);

    public static SquareMatrix getTempSquareMatrix(int size) {
        if (size < 1) {
            UnityEngine.Debug.Log(sqMs.Count + " : " + size);
        }

        if (sqMs.Count <= size) {
            for (int i = sqMs.Count; i <= size; i++) {
                sqMs.Add(new SquareMatrix(i));
            }
        }

        return sqMs[size];
    }

    private static List<List<Matrix>> Ms = new List<List<Matrix>>(10);

    /// <summary>
    /// Ms[x][y] holds an x-by-y matrix; asking for (2, 3) on an empty pool builds lists 0 to 2,
    /// each holding matrices of 0 to 3 columns.
    /// </summary>
    public static Matrix getTempMatrix(int x, int y) {
        if (x < 1) {
            UnityEngine.Debug.Log(Ms.Count + " : " + x);
        }

        if (y < 1) {
            UnityEngine.Debug.Log(Ms[x].Count + " : " + y);
        }

        if (Ms.Count <= x) {
            for (int i = Ms.Count; i <= x; i++) {
                Ms.Add(new List<Matrix>(10));
                for (int n = 0; n <= y; n++) {
                    Ms[i].Add(new Matrix(i, n));
                }
            }
        } else if (Ms[x].Count <= y) {
            for (int i = Ms[x].Count; i <= y; i++) {
                Ms[x].Add(new Matrix(x, i));
            }
        }

        return Ms[x][y];
    }
}

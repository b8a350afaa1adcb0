/*
 * Builds and caches every ordering of the indices 0 to k, then uses those orderings to produce all
 * permutations of a float array. Level k sits at permutationList[k] and is built only from level k
 * - 1, so levels are filled in order and kept for later calls. Callers receive the cached lists
 * themselves, so changing them changes later results.
 */
using System.Collections.Generic;

//Produces a list of all the possible permuations of a list that doesn't allow repeated indicies
public static class PermutationManager {
    static int[][] n;
    static List<List<int>> permIndicies;
    static float[][] permutes;
    private static List<List<List<int>>> permutationList = new List<List<List<int>>>(10);

    /// <summary>
    /// listSize must be at least 1; 0 reads index -1 and throws.
    /// </summary>
    public static List<List<int>> getPermuationList(int listSize) {
        if (listSize > permutationList.Count) {
            makeNewPermutations(listSize);
        }
        return permutationList[listSize - 1];
    }

    /// <summary>
    /// Each call makes fresh inner arrays, but the outer array is kept in the static n and replaced
    /// by the next call.
    /// </summary>
    public static int[][] getPermuationArray(int listSize) {
        if (listSize > permutationList.Count) {
            makeNewPermutations(listSize);
        }

        n = new int[permutationList[listSize - 1].Count][];
        for (int i = 0; i < n.Length; i++) {
            n[i] = permutationList[listSize - 1][i].ToArray();
        }

        return n;
    }

    /// <summary>
    /// Entry n of level i copies entry n / (i + 1) of the level below and inserts i at position n %
    /// (i + 1), so each shorter ordering yields i + 1 children. From [0], level 1 is [1,0], [0,1];
    /// level 2 then begins [2,1,0], [1,2,0], [1,0,2].
    /// </summary>
    private static void makeNewPermutations(int length) {
        for (int i = permutationList.Count; i < length; i++) {
            if (permutationList.Count > 0) {
                permutationList.Add(new List<List<int>>(AdvancedMath.Factorial(i + 1)));

                for (int n = 0; n < AdvancedMath.Factorial(i + 1); n++) {
                    permutationList[i].Add(new List<int>(permutationList[i - 1][n / (i + 1)]));
                    permutationList[i][n].Capacity++;
                    permutationList[i][n].Insert(n % (permutationList[i][n].Count + 1), (i));
                }
            } else {
                permutationList.Add(new List<List<int>>(1));
                permutationList[0].Add(new List<int>(1) { 0 });
            }
        }
    }

    /// <summary>
    /// An input of length 3 gives 3! = 6 new arrays, each filled by reading origList along one
    /// index ordering.
    /// </summary>
    public static float[][] PermuteThis(float[] origList) {
        permIndicies = getPermuationList(origList.Length);
        permutes = new float[permIndicies.Count][];
        for (int i = 0; i < permIndicies.Count; i++) {
            permutes[i] = new float[permIndicies[i].Count];
            for (int j = 0; j < permIndicies[i].Count; j++) {
                permutes[i][j] = origList[permIndicies[i][j]];
            }
        }
        return permutes;
    }

    public static void PrintPermutationList() {
        string str = string.Empty;
        for (int i = 0; i < permutationList.Count; i++) {
            str += "[";
            for (int j = 0; j < permutationList[i].Count; j++) {

                str += "[";
                for (int k = 0; k < permutationList[i][j].Count; k++) {
                    str += permutationList[i][j][k] + ", ";
                }
                str += "], ";
            }
            str += "]\n";
        }
        UnityEngine.Debug.Log(str);
    }

    public static void PrintPermutationList(float[][] permutationList) {
        string str = string.Empty;
        for (int i = 0; i < permutationList.Length; i++) {
            str += "[";
            for (int j = 0; j < permutationList[i].Length; j++) {
                str += permutationList[i][j] + ", ";
            }
            str += "]\n";
        }
        UnityEngine.Debug.Log(str);
    }
}

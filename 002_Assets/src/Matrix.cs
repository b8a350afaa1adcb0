/*
 * Stores a rows-by-columns grid of floats in one flat row-major array, with element access, row
 * and column reads, sub-matrices, transposes, and addition and multiplication operators. Row and
 * column reads hand back arrays pooled in MatrixGarbageManager, not new ones. Multiplication works
 * only because rows and columns come from two different pools, so both stay valid for each dot
 * product. Shape mismatches are logged with Debug.Log and answered with an early return, a zero or
 * a null, not an exception.
 */
using UnityEngine;

public class Matrix {
    //Right now these functions only work for floats or Single's.
    //Will not work for Double's or LongDouble's etc etc...

    private float[] values;
    /// <summary>
    /// These fix the flat index r * columns + c used throughout; they are protected so derived
    /// types can read the shape.
    /// </summary>
    protected int rows;
    protected int columns;
    private float[] row;
    private float[] column;
    private Matrix sub;
    private Matrix t;

    #region Constructors

    public Matrix(int rows, int columns) {
        this.rows = rows;
        this.columns = columns;
        values = new float[rows * columns];
        for (int r = 0; r < rows; r++) {
            for (int c = 0; c < columns; c++) {
                values[(r * columns) + c] = 0;
            }
        }
    }

    public Matrix(Matrix m) {
        rows = m.rows;
        columns = m.columns;
        values = new float[rows * columns];
        for (int r = 0; r < m.rows; r++) {
            for (int c = 0; c < m.columns; c++) {
                values[r * m.columns + c] = m[r, c];
            }
        }
    }

    #endregion

    #region Getters and Setters

    /// <summary>
    /// A values array whose length differs from columns leaves the matrix unchanged; an
    /// out-of-range row index makes the array write throw.
    /// </summary>
    public void SetRow(int row, float[] values) {
        if (values.Length != columns) {
            Debug.Log("Values length does not match number of columns.");
            return;
        }
        for (int i = 0; i < values.Length; i++) {
            this.values[(columns * row) + i] = values[i];
        }
    }

    public void SetColumn(int column, float[] values) {
        if (values.Length != rows) {
            Debug.Log("Values length does not match number of rows.");
            return;
        }
        for (int i = 0; i < values.Length; i++) {
            this.values[i * columns + column] = values[i];
        }
    }

    /// <summary>
    /// Returns the pooled array for this width, not a copy: the next GetRow on any matrix with the
    /// same column count overwrites it, so copy it before asking again.
    /// </summary>
    public float[] GetRow(int n) {
        for (int i = 0; i < columns; i++) {
            MatrixGarbageManager.getTempFloatArray1(columns)[i] = this.values[n * columns + i];
        }

        return MatrixGarbageManager.getTempFloatArray1(columns);
    }

    /// <summary>
    /// Uses the second pool so a column can be held alongside a row of the same length, as operator
    /// * needs.
    /// </summary>
    public float[] GetColumn(int n) {
        for (int i = 0; i < rows; i++) {
            MatrixGarbageManager.getTempFloatArray2(rows)[i] = this.values[i * columns + n];
        }

        return MatrixGarbageManager.getTempFloatArray2(rows);
    }

    /// <summary>
    /// x is the row and y the column; in a 3-by-4 matrix, [1, 2] reads flat index 1 * 4 + 2 = 6.
    /// </summary>
    public float this[int x, int y] {
        get { return values[(x * columns) + y]; }
        set { values[(x * columns) + y] = value; }
    }

    /// <summary>
    /// Takes the listed row and column indices in the given order, so they may repeat or be
    /// reordered; each call builds a new matrix.
    /// </summary>
    public Matrix SubMatrix(int[] rows, int[] columns) {
        sub = new Matrix(rows.Length, columns.Length);
        for (int r = 0; r < rows.Length; r++) {
            for (int c = 0; c < columns.Length; c++) {
                sub[r, c] = this[rows[r], columns[c]];
            }
        }

        return sub;
    }

    /// <summary>
    /// The cached t is reused only when its shape equals this matrix's, which holds only for a
    /// square matrix; otherwise a new columns-by-rows matrix is made. The result stays owned by
    /// this instance, so a later Transpose call overwrites it.
    /// </summary>
    public Matrix Transpose() {
        if (t == null || t.columns != this.columns || t.rows != this.rows) {
            t = new Matrix(columns, rows);
        }
        for (int x = 0; x < this.rows; x++) {
            for (int y = 0; y < this.columns; y++) {
                t[y, x] = this[x, y];
            }
        }

        return t;
    }

    /// <summary>
    /// Writes m's transpose into this instance's cache t, with the same reuse rule and ownership as
    /// the version above.
    /// </summary>
    public Matrix Transpose(Matrix m) {
        if (t == null || t.columns != m.columns || t.rows != m.rows) {
            t = new Matrix(m.columns, m.rows);
        }

        for (int x = 0; x < m.rows; x++) {
            for (int y = 0; y < m.columns; y++) {
                t[y, x] = m[x, y];
            }
        }

        return t;
    }

    #endregion

    #region Static Functions

    /// <summary>
    /// On mismatched lengths it returns 0, which looks the same as a real zero product.
    /// </summary>
    public static float dot(float[] a, float[] b) {
        if (a.Length != b.Length) {
            Debug.Log("The length of Array a and Array b do not match.");
            return 0;
        }

        float temp = 0;
        for (int i = 0; i < a.Length; i++) {
            temp += (a[i] * b[i]);
        }

        return temp;
    }

    public static float[] ScaleRow(float[] a, float c) {
        float[] r = new float[a.Length];
        for (int i = 0; i < a.Length; i++) {
            r[i] = a[i] * c;
        }

        return r;
    }

    public static float[] SubtractRows(float[] a, float[] b) {
        if (a.Length == b.Length) {
            float[] r = new float[a.Length];
            for (int i = 0; i < a.Length; i++) {
                r[i] = a[i] - b[i];
            }

            return r;
        }
        Debug.Log("a's Length does not match b's Length");

        return null;
    }

    public static float[] AddRows(float[] a, float[] b) {
        if (a.Length == b.Length) {
            float[] r = new float[a.Length];
            for (int i = 0; i < a.Length; i++) {
                r[i] = a[i] + b[i];
            }

            return r;
        }

        Debug.Log("a's Length does not match b's Length");

        return null;
    }

    #endregion

    public override string ToString() {
        string n = " ";
        for (int x = 0; x < rows; x++) {
            for (int y = 0; y < columns; y++) {
                n += values[x * columns + y] + " ";
            }
            n += "\n ";
        }
        return n;
    }

    #region Operators

    /// <summary>
    /// Returns null on any shape mismatch, after logging each dimension that differs.
    /// </summary>
    public static Matrix operator +(Matrix a, Matrix b) {
        if (a.rows == b.rows && a.columns == b.columns) {
            Matrix m = new Matrix(a.rows, a.columns);
            for (int x = 0; x < a.rows; x++) {
                for (int y = 0; y < a.columns; y++) {
                    m[x, y] = a[x, y] + b[x, y];
                }
            }
            return m;
        }
        if (a.rows != b.rows) {
            Debug.Log("Matrix a's rows do not match Matrix b's rows");
        }

        if (a.columns != b.columns) {
            Debug.Log("Matrix a's columns do not match Matrix b's columns");
        }
        return null;
    }

    public static Matrix operator *(Matrix a, float c) {
        Matrix m = new Matrix(a.rows, a.columns);
        for (int x = 0; x < a.rows; x++) {
            for (int y = 0; y < a.columns; y++) {
                m.values[x * m.columns + y] = a.values[x * a.columns + y] * c;
            }
        }

        return m;
    }

    /// <summary>
    /// An m-by-n times n-by-p product gives m-by-p; for example, a 3-by-3 inverse times a 3-by-1
    /// column yields a 3-by-1 column. Each cell is the dot of a pooled row and a pooled column.
    /// </summary>
    public static Matrix operator *(Matrix a, Matrix b) {
        if (a.columns == b.rows) {
            Matrix m = new Matrix(a.rows, b.columns);
            for (int x = 0; x < a.rows; x++) {
                for (int y = 0; y < b.columns; y++) {
                    m[x, y] = dot(a.GetRow(x), b.GetColumn(y));
                }
            }
            return m;
        }

        Debug.Log("Number of columns in Matrix a does not match number of rows in Matrix b.");
        return null;
    }

    #endregion
}

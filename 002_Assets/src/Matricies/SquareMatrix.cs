/*
 * Adds square-only operations to Matrix: a lazily built identity, a determinant taken as the
 * Leibniz sum over permutations, and an inverse formed as the transposed cofactor matrix scaled by
 * one over the determinant. The cached determinant and inverse are cleared by RefreshCache
 * whenever an entry differs from the last snapshot. Inverse runs MatrixOfMinors, which fills work
 * matrices from MatrixGarbageManager, then Cofactor, Transpose and the scalar operator in turn.
 * Transpose writes into the field t, so each call overwrites the matrix an earlier call returned.
 */
using System.Collections.Generic;
public class SquareMatrix : Matrix {
	private int size;
	private SquareMatrix identity;
	private float[] tempID;
	private SquareMatrix id;
	private List<List<int>> permutes;
	private int[] signs;
	private float determinate;
	private SquareMatrix inverse;
	private float[] snapshot;
	private static SquareMatrix scaled;
	private SquareMatrix t;
    private SquareMatrix miniMatrix;
    private int x;
    private int y;
    private static float tempD;
    private static float pi;
    private float tempI;
    private float tempSize;
    /// <summary>
    /// Inverse and identity start null so the first read of either property computes it.
    /// </summary>
    public SquareMatrix (int size) : base(size,size){
		this.size = size;
		inverse = null;
		identity = null;
	}
		
	public SquareMatrix Identity{
		get{
			
			if(identity == null){
				identity = ComputeID();
			}
			return identity;
		}
	}
	
	/// <summary>
	/// Builds each row in the shared tempID buffer and copies it in with SetRow; for size 3, row 1
	/// is written as {0,1,0}.
	/// </summary>
	SquareMatrix ComputeID(){
		
		tempID = new float[size];
		id = new SquareMatrix(size);
		for(int r = 0; r < size; r++){
			for(int c = 0; c < size; c++){
				if(r == c){
					tempID[c] = 1;
				}else{
					tempID[c] = 0;
				}
			}
			
			id.SetRow(r,tempID);
			
		}
		
		return id;
	}
	
	/// <summary>
	/// Keeps a flat row-major copy of the entries, so entry (r,c) sits at r*size+c. A new or
	/// resized snapshot, or any entry that differs from it, clears the cached inverse and
	/// determinant.
	/// </summary>
	private void RefreshCache(){
		if(snapshot == null || snapshot.Length != size*size){
			snapshot = new float[size*size];
			inverse = null;
			determinate = 0;
		}
		for(int r = 0; r < size; r++){
			for(int c = 0; c < size; c++){
				if(snapshot[r*size+c] != this[r,c]){
					snapshot[r*size+c] = this[r,c];
					inverse = null;
					determinate = 0;
				}
			}
		}
	}
	
	public SquareMatrix Inverse{
		get{
			
			RefreshCache();
			if(inverse == null){
				inverse = ComputeInverse();
			}
			return inverse;
			
		}
	}
	
	List<List<int>> Permutes{
		get{
			if(permutes == null){
				permutes = PermutationManager.getPermuationList(size);
			}
			return permutes;
		}
	}
	
	int[] Signs{
		get{
			if(signs == null){
				signs = FindSigns(Permutes,size);
			}
			return signs;
		}
	}
	
	public float Determinate{
		get{
			RefreshCache();
			// Zero marks the determinant as not yet computed, so a matrix whose determinant really
			// is zero recomputes it on every read.
			if(determinate == 0){
				determinate = FindDeterminate(this,Permutes,Signs);
			}
			return determinate;
		}
	}
	
	SquareMatrix ComputeInverse(){
		determinate = FindDeterminate(this,Permutes,Signs);
		// Adjugate method: minors, then a sign change on odd r+c, then a transpose, then every
		// entry scaled by one over the determinant.
		return Transpose(Cofactor(MatrixOfMinors()))*(1/determinate);
	}
	
	
	
	public SquareMatrix Transpose(){
		
		// Reuses t when it already has this size; otherwise allocates a new one.
		if(t == null || t.size != size){
			t = new SquareMatrix(size);
		}
		for(int r = 0; r < rows; r++){
			// Row r of this matrix becomes column r of t.
			t.SetColumn(r,GetRow(r));
		}
		return t;
	}
	
	public SquareMatrix Transpose(SquareMatrix m){
		
		if(t == null || t.size != m.size){
			t = new SquareMatrix(m.size);
		}
		for(int r = 0; r < m.rows; r++){
			t.SetColumn(r,m.GetRow(r));
		}
		return t;
	}
	
    SquareMatrix Cofactor(SquareMatrix sm){
		
		for(int r = 0; r < sm.size; r++){
			for(int c = 0; c < sm.size; c++){
				// Negates only where r+c is odd and edits sm in place, so the argument itself is
				// returned changed.
				if((r+c)%2 == 1){
					sm[r,c] = sm[r,c]*-1;
				}else{
                    sm[r,c] = sm[r,c];
				}
			}
		}
        return sm;
	}
	

	SquareMatrix MatrixOfMinors(){
		if(miniMatrix == null || miniMatrix.size != size-1){
			miniMatrix = new SquareMatrix(size-1);
		}

		MatrixGarbageManager.tempFloatArray = new float[size];
		for(int r = 0; r < size; r++){
			for(int c = 0; c < size; c++){
	
				// Each minor is the determinant of the (size-1) matrix left after dropping row r
				// and column c; it uses that matrix's own Permutes and Signs.
				miniMatrix = SubMatrix(r,c);
				MatrixGarbageManager.tempFloatArray[c] = FindDeterminate(miniMatrix, miniMatrix.Permutes, miniMatrix.Signs);
	
			}
			// The finished row of minors is copied into a size-by-size work matrix, and the same
			// getter is called again to return it.
			MatrixGarbageManager.getTempSquareMatrix(size).SetRow(r, MatrixGarbageManager.tempFloatArray);
		}
		return MatrixGarbageManager.getTempSquareMatrix(size);
	}
	
	
	/// <summary>
	/// Copies the entries outside the dropped row and column in order. For size 3 leaving out
	/// (1,1), entries (0,0), (0,2), (2,0) and (2,2) land at (0,0), (0,1), (1,0) and (1,1).
	/// </summary>
	public SquareMatrix SubMatrix(int rowToLeaveOut, int columnToLeaveOut){
        x = 0;
        y = 0;
		for(int r = 0; r < size; r++){
			if(r == rowToLeaveOut){
				continue;
			}else{
                // y resets for each kept row, and x advances only after a kept row has been
                // copied.
                y = 0;
				for(int c = 0; c < size; c++){
					if(c == columnToLeaveOut){
						continue;
					}else{
						MatrixGarbageManager.getTempSquareMatrix(size-1)[x,y] = this[r,c];
						y++;
					}
				}
                x++;
			}
		}
		return MatrixGarbageManager.getTempSquareMatrix(size-1);
	}
	
	/// <summary>
	/// For each permutation p it multiplies sm[c,p[c]] over all rows c and adds the product times
	/// that permutation's sign. For 2x2 with [0,1] at +1 and [1,0] at -1, this gives a00*a11 -
	/// a01*a10.
	/// </summary>
	public static float FindDeterminate (SquareMatrix sm, int[][] tpermutes, int[] tsigns){
        tempD = 0;
		for(int r = 0; r < tsigns.Length; r++){
			pi = 1;
			for(int c = 0; c < sm.size; c++){
				pi*=sm[c,tpermutes[r][c]];
			}
			tempD += tsigns[r]*pi;
		}
		return tempD;
	}
	
	/// <summary>
	/// Same sum as the array overload. tempD and pi are static, so every matrix shares them.
	/// </summary>
	public static float FindDeterminate (SquareMatrix sm, List<List<int>> tpermutes, int[] tsigns){
		tempD = 0;
		for(int r = 0; r < tsigns.Length; r++){
			pi = 1;
			for(int c = 0; c < sm.size; c++){
				pi*=sm[c,tpermutes[r][c]];
			}
			tempD += tsigns[r]*pi;
		}
		return tempD;
	}
	
	/// <summary>
	/// Lists each permutation's digits, then a tab, its sign and a newline.
	/// </summary>
	string PrintPermutesAndSigns(int[][] tpermutes, int[] tsigns){
		string tempToPrint = " ";
		for(int i = 0; i < tpermutes.Length; i++){
			for(int j = 0; j < tpermutes[i].Length; j++){
				
				tempToPrint += tpermutes[i][j];
				if(j == tpermutes[i].Length-1){
					tempToPrint += "\t" + tsigns[i] + "\n " ;
				}
				
			}
		}
		return tempToPrint;
	}
	
	string PrintPermutesAndSigns(List<int[]> tpermutes, List<int> tsigns){
		string tempToPrint = " ";
		for(int i = 0; i < tpermutes.Count; i++){
			for(int j = 0; j < tpermutes[i].Length; j++){
				
				tempToPrint += tpermutes[i][j];
				if(j == tpermutes[i].Length-1){
					tempToPrint += "\t" + tsigns[i] + "\n " ;
				}
				
			}
		}
		return tempToPrint;
	}
	
	/// <summary>
	/// Sets the sign from the parity of the permutation's inversions: each pair a&lt;b with
	/// list[i][a] &gt; list[i][b] flips it. For [1,0,2] there is one inversion, giving -1. The
	/// result is also stored in the signs field.
	/// </summary>
	int[] FindSigns (List<List<int>> list, int matrixSize) {
		signs = new int[list.Count];
		for(int i = 0; i < list.Count; i++){
			signs[i] = 1;
			for(int a = 0; a < matrixSize; a++)
				for(int b = a+1; b < matrixSize; b++)
					if(list[i][a] > list[i][b])
						signs[i] = -signs[i];
		}
		return signs;
	}
	
	/// <summary>
	/// Every branch gives +1 to even indices and -1 to odd ones, whatever matrixSize is.
	/// </summary>
	int[] FindSigns (int[][] list, int matrixSize) {
		signs = new int[list.Length];
		for(int i = 0; i < list.Length; i++){
			
			if(matrixSize%2 == 0){
				if((int)(float)i/(float)matrixSize%2==0){
					if(i%2==0){
						signs[i] = 1;
					}else{
						signs[i] = -1;
					}
				}else{
					if(i%2==0){
						signs[i] = 1;
					}else{
						signs[i] = -1;
					}
				}
			}else{
				if(i%2==0){
					signs[i] = 1;
				}else{
					signs[i] = -1;
				}
			}
		}
		return signs;
	}
	
	public static SquareMatrix operator* (SquareMatrix sm, float s){
		// Every call allocates a new matrix, which is kept in the static field scaled.
		scaled = new SquareMatrix(sm.size);
		for(int r = 0; r < sm.size; r++){
			for(int c = 0; c < sm.size;c++){
				scaled[r,c] = sm[r,c]*s;
			}
		}
		return scaled;
	}
}

using System;
using System.Collections.Generic;
using System.Text;

namespace TaldaRa.Calc
{

    public class Matrix
    {
        #region Fields

        int _rows;
        int _cols;
        /// <summary>
        /// Each entry is one row. Every index into the rows and their elements is 1-based.
        /// </summary>
        Vector[] _data;   // arranged as rows

        #endregion

        #region Constructors

        /// <summary>
        /// Used by the static factories, which set the fields directly.
        /// </summary>
        Matrix()
        {
        }

        public Matrix(int rows, int cols)
            : this(rows, cols, 0)  // Call generic matrix function with initial value of zero
        {

        }

        /// <summary>
        /// Create a Matrix of a given size and all cells initialised with the initial value
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="cols"></param>
        /// <param name="initialValue"></param>
        public Matrix(int rows, int cols, double initialValue)
        {
            _rows = rows;
            _cols = cols;
            _data = new Vector[rows];

            // creates new row as an array with values pre-populated to the initial value
            for (int row = 1; row <= rows; row++)
            {
                var thisRow = this[row] = new Vector(cols);
                for (int col = 1; col <= cols; col++)
                {
                    thisRow[col] = initialValue;
                }
            }
        }

        /// <summary>
        /// Create a matrix from existing data. 
        /// </summary>
        /// <param name="data"></param>
        public Matrix(double[][] data)
        {
            _rows = data.Length;
            // The column count is taken from the first row. Empty input gives a 0x0 matrix.
            _cols = _rows > 0 ? data[0].Length : 0;
            _data = new Vector[_rows];
            for (int rowm1 = 0; rowm1 < _rows; rowm1++)
            {
                var row = data[rowm1];
                _data[rowm1] = new Vector(row);
            }
        }

        /// <summary>
        /// Make a matrix where the rows are specified by a Vector[]
        /// </summary>
        /// <param name="rows"></param>
        public Matrix(Vector[] rows)
        {
            _rows = rows.Length;
            // The column count is taken from the first row vector. An empty array gives a 0x0
            // matrix.
            _cols = _rows > 0 ? rows[0].size : 0;
            _data = new Vector[rows.Length];
        for (int row = 1; row <= rows.Length; row++)
            {
                // Each stored row is constructed anew from the corresponding input row.
                this[row] = new Vector(rows[row-1]);
            }
        }

        /// <summary>
        /// Create a deep copy of another matrix
        /// </summary>
        /// <param name="other"></param>
        public Matrix(Matrix other)
        {
            _rows = other._rows;
            _cols = other._cols;
            _data = new Vector[_rows];
            // populate with other's values
            for (int rowm1 = 0; rowm1 < _rows; rowm1++)
            {
                // Every row gets its own new Vector, so row swaps in decompose never touch the
                // source.
                var row = other._data[rowm1];
                _data[rowm1] = new Vector(row);
            }

        }

        #endregion

        #region Static

        /// <summary>
        /// An n x n matrix of zeros with 1s on the diagonal.
        /// </summary>
        public static Matrix Identity(int rows)
        {
            Matrix I = new Matrix(rows, rows);
            for (int i = 1; i <= rows; i++)
            {
                I[i][i] = 1.0;
            }
            return I;
        }

        /// <summary>
        /// Create a matrix filled with zeros
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        public static Matrix zeros(int rows, int cols)
        {
            return new Matrix(rows, cols, 0);
        }

        /// <summary>
        /// Create a matrix filled with ones
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        public static Matrix ones(int rows, int cols)
        {
            return new Matrix(rows, cols, 1);
        }

        /// <summary>
        /// Create a matrix filled with random values
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        public static Matrix rand(int rows, int cols)
        {
            // Bypasses the filling constructor, because every row is replaced by a random vector
            // anyway.
            Matrix result = new Matrix
            {
                _data = new Vector[rows],
                _rows = rows,
                _cols = cols
            };
            for (int i = 0; i < rows; i++)
            {
                result._data[i] = Vector.rand(cols);
            }
            return result;
        }

        /// <summary>
        /// Create a new matrix based on the given scalar. Treat it as a 1x1 matrix.
        /// </summary>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static explicit operator Matrix(double scalar)
        {
            // A 1x1 matrix, which operator + and operator - then treat as a scalar.
            Matrix result = new Matrix(1,1);
            result[1][1] = scalar;
            return result;
        }

        /// <summary>
        /// Create a new matrix based on the given vector. Assume it's a row vector.
        /// Must not point to it.
        /// </summary>
        /// <param name="vect"></param>
        /// <returns></returns>
        public static explicit operator Matrix(Vector vect)
        {
            // Gives a 1 x size row matrix, with the row copied into a new Vector.
            Matrix result = new Matrix
            {
                _data = new Vector[1],
                _rows = 1,
                _cols = vect.size
            };
            result._data[0] = new Vector(vect);
            return result;
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Rows and Columns are taken from the stored rows, not from _rows and _cols. Columns reads
        /// the first row, so rows are assumed to be all the same length.
        /// </summary>
        public int Rows => _data.Length;

        public int Columns => Rows > 0 ? this[1].size : 0;

        public Vector this[int indexBase1]
        {
            // Shifts from the 1-based public index to the 0-based array. Index 0 or Rows+1 throws.
            get => _data[indexBase1-1];
            set => _data[indexBase1-1] = value;
        }

        /// <summary>
        /// Returned as a two-element vector (rows, columns) from the fields set at construction.
        /// </summary>
        public Vector size => new Vector(new double[] {_rows, _cols});

        public Matrix T
        {
            get
            {
                // Writes column c of this matrix into row c of the result. For example, a 2x3
                // matrix becomes 3x2.
                Matrix T = new Matrix(Columns, Rows);
                for (int r = 1; r <= Rows; r++)
                {
                    for (int c = 1; c <= Columns; c++)
                    {
                        var value = this[r][c];
                        T[c][r] = value;
                    }
                }

                return T;
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Sum all the columns
        /// </summary>
        /// <returns></returns>
        public Vector sum(int dim)
        {
            return sum(null, dim);
        }


        /// <summary>
        /// Call a function on each element of the matrix
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public Matrix filter(CheckValueCallback callback)
        {
            // The callback runs once per element. The output has the same shape and leaves this
            // matrix unchanged.
            Matrix output = new Matrix(this.Rows, this.Columns);
            for (int i = 1; i <= this.Rows; i++)
            {
                for (int j = 1; j <= this.Columns; j++)
                {
                    output[i][j] = callback(this[i][j]);
                }
            }
            return output;
        }

        /// <summary>
        /// Select the rows of a matrix specified by selection
        /// </summary>
        /// <param name="selection"></param>
        /// <returns></returns>
        public Matrix select(Vector selection)
        {
            List<Vector> rows = new List<Vector>();

            // The selection is a mask over rows, 1-based. A nonzero entry keeps row i, and entries
            // can only refer to rows that exist. An all-zero or empty mask gives a 0x0 matrix.
            for (int i = 1; i <= selection.size; i++)
            {
                if (selection[i] != 0)
                {
                    rows.Add(this[i]);
                }
            }

            // Rows are kept in their original order, and the column count comes from the first
            // kept row.
            Matrix M = new Matrix(rows.ToArray());

            return M;
        }

        /// <summary>
        /// Take a block from the matrix
        /// </summary>
        /// <param name="start"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public Matrix select(int start, int len)
        {
            // Each row placeholder is replaced by the block that Vector.select takes from the same
            // row.
            Matrix M = new Matrix(Rows, 1);

            for (int i = 1; i <= Rows; i++)
            {
                M[i] = this[i].select(start, len);
            }

            return M;
        }

        /// <summary>
        /// Sum all the columns, optionally summing a function of the elements rather than the elements themselves
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public Vector sum(CheckValueCallback callback, int dimension)
        {
            Vector result;

            // Dimension 2 gives one total per row. Any other value, not just 1, gives one total
            // per column.
            if (dimension == 2)  // Sum the ROWS
            {
                result = new Vector(this.Rows);
                for (int i = 1; i <= this.Rows; i++)
                {
                    // sum this row
                    double totalThisRow = 0;
                    for (int j = 1; j <= this.Columns; j++)
                    {
                        double valueThis = this[i][j];
                        // When a callback is given, it transforms each element before it is added.
                        // For example, squaring gives sums of squares.
                        if (callback != null)
                            valueThis = callback(valueThis);

                        totalThisRow += valueThis;
                    }
                    result[i] = totalThisRow;
                }
            }
            else // Sum the COLUMNS
            {
                result = new Vector(this.Columns);
                for (int j = 1; j <= this.Columns; j++)
                {
                    double totalThisCol = 0;
                    for (int i = 1; i <= this.Rows; i++)
                    {
                        double valueThis = this[i][j];
                        if (callback != null)
                            valueThis = callback(valueThis);

                        totalThisCol += valueThis;
                    }
                    result[j] = totalThisCol;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the mean of a matrix along the specified dimension.
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public Vector mean(int dimension)
        {
            Vector output;
            // Dimension 2 averages each row, and any other value averages each column. For
            // example, rows (1,2,3) and (4,5,6) give (2,5) for dimension 2 and (2.5,3.5,4.5)
            // otherwise.
            if (dimension == 2)  // Sum the ROWS
            {
                output = new Vector(this.Rows);
                // With no columns there is nothing to divide by, so the output is left as
                // constructed rather than filled with 0/0.
                if (this.Columns > 0)
                {
                    double count = this.Columns;
                    for (int i = 1; i <= this.Rows; i++)
                    {
                        double total =0;
                        for (int j = 1; j <= this.Columns; j++)
                        {
                            total += this[i][j];
                        }

                        output[i] = total / count;
                    }
                }
            }
            else // Sum the COLUMNS
            {
                output = new Vector(this.Columns);
                // With no rows, the column means are left as constructed to avoid dividing by
                // zero.
                if (this.Rows > 0)
                {
                    double count = this.Rows;
                    for (int j = 1; j <= this.Columns; j++)
                    {
                        double total = 0;
                        for (int i = 1; i <= this.Rows; i++)
                        {
                            total += this[i][j];
                        }

                        output[j] = total / count;
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Calculate the log base10 of a matrix, point by point
        /// </summary>
        /// <returns></returns>
        public Matrix log10()
        {
            // Zero maps to +Infinity rather than -Infinity. Negative inputs go to Math.Log10,
            // which returns NaN.
            return filter(delegate (double input)
            {
                double result = double.PositiveInfinity;
                if (input !=0)
                    result = Math.Log10(input);

                return result;
            });
        }

        /// <summary>
        /// Calculate the square root of a matrix, point by point
        /// </summary>
        /// <returns></returns>
        public Matrix sqrt()
        {
            // Negative inputs map to +Infinity, and non-negative inputs take the ordinary root.
            // NaN fails the test and also becomes +Infinity.
            return filter(delegate (double input)
            {
                double result = double.PositiveInfinity;
                if (input >= 0)
                    result = Math.Sqrt(input);

                return result;
            });
        }

        /// <summary>
        /// Return the std of matrix columns
        /// </summary>
        /// <returns></returns>
        public Vector std()
        {
            // Defaults to opt 0 and one deviation per column.
            return std(0, 1);
        }

        /// <summary>
        /// OPT indicates type of calculation of std - 0 or 1, defaults to 0
        /// </summary>
        /// <param name="opt"></param>
        /// <returns></returns>
        public Vector std(int opt)
        {
            return std(opt, 1);
        }

        /// <summary>
        /// OPT indicates type of calculation of std - 0 or 1, defaults to 0
        /// DIMENSION is 1 or 2 to indicate whether along column or rows, respectively.
        /// </summary>
        /// <param name="opt"></param>
        /// <returns></returns>
        public Vector std(int opt, int dimension)
        {
            // Dimension 1 works column by column on a copy. Any other value transposes, so the
            // rows become columns, and one deviation is returned per original row.
            Matrix Amat = dimension == 1
                          ? new Matrix(this)   // Take std of column by column
                          : this.T;            // Take std of rows by row

            // Output is a single vector of stdevs for each column
            Vector output = new Vector(Amat.Columns);
            Vector temp = new Vector(Amat.Rows);
            for (int j = 1; j <= Amat.Columns; j++)
            {
                for (int i = 1; i <= Amat.Rows; i++)
                {
                    // Gathers column j into a reused buffer. Every element is overwritten on each
                    // pass, so no old values remain.
                    temp[i] = Amat[i][j];
                }
                // opt is passed unchanged to Vector.std, which decides what each option means.
                output[j] = temp.std(opt);
            }

            return output;
        }

        /// <summary>
        /// Return matrix containing elements resulting from using the Math.Min() approach on
        /// the elements of the two matrices of equivalent sizes (elementwise).
        /// </summary>
        /// <param name="M2"></param>
        /// <returns></returns>
        public Matrix min(Matrix M2)
        {
            // Shapes must match. Math.Min propagates NaN, so a NaN on either side gives NaN.
            if (Rows != M2.Rows || Columns != M2.Columns)
                throw new System.ArgumentException(@"Matrix function min incompatible with Matrix sizes");
            Matrix M = new Matrix(Rows, Columns);
            for (int i = 1; i <= Rows; i++)
            {
                for (int j = 1; j <= Columns; j++)
                {
                    M[i][j] = Math.Min(this[i][j], M2[i][j]);
                }
            }
            return M;
        }

        /// <summary>
        /// Return matrix containing elements resulting from using the Math.Max() approach on
        /// the elements of the two matrices of equivalent sizes (elementwise).
        /// </summary>
        /// <param name="M2"></param>
        /// <returns></returns>
        public Matrix max(Matrix M2)
        {
            // Shapes must match. Math.Max propagates NaN, like min.
            if (Rows != M2.Rows || Columns != M2.Columns)
                throw new System.ArgumentException(@"Matrix function max incompatible with Matrix sizes");
            Matrix M = new Matrix(Rows, Columns);
            for (int i = 1; i <= Rows; i++)
            {
                for (int j = 1; j <= Columns; j++)
                {
                    M[i][j] = Math.Max(this[i][j], M2[i][j]);
                }
            }
            return M;
        }

        /// <summary>
        /// Matrix decomposition with pivoting.
        /// Returns lu matrix. Outputs 'perm' and other returned value of function, 'toggle'.
        /// </summary>
        /// <param name="perm"></param>
        /// <param name="toggle"></param>
        /// <returns></returns>
        public Matrix decompose(out int[] perm, out int toggle)
        {
            int nrows = this.Rows;
            int ncol = this[1].size;
            // Only square matrices can be decomposed. The column count is read from the first row.
            if (nrows != ncol)
                throw new System.Exception(@"Attempt to MatrixDecompose a non-square matrix");

            Matrix lum = new Matrix(this);

            perm = new int[nrows];
            for (int i = 0; i < nrows; i++)
                perm[i] = i + 1;

            toggle = 1;

            // Partial-pivot Doolittle elimination. On return, lum holds U on and above the
            // diagonal and L's multipliers below it, with L*U equal to the rows of this matrix
            // reordered by perm.
            for (int j = 1; j <= ncol; j++)   // each col
            {
                double colMax = Math.Abs(lum[j][j]);
                int pRow = j;
                for (int i = j + 1; i <= nrows; i++)   // find largest val in col j
                {
                    if (Math.Abs(lum[i][j]) > colMax)
                    {
                        colMax = Math.Abs(lum[i][j]);
                        pRow = i;
                    }
                }

                if (pRow != j)   // if largest value not on pivot, swap rows
                {
                    // Only the row references are swapped. This is sound because lum is a deep
                    // copy, so no row is shared with this matrix.
                    Vector rowPtr = lum[pRow];
                    lum[pRow] = lum[j];  // just swapping pointers
                    lum[j] = rowPtr;

                    // perm is 0-based in storage and holds 1-based original row numbers. After the
                    // loop, perm[r-1] gives the original row that now sits at row r.
                    int tmp = perm[pRow - 1];  // also swap perm info
                    perm[pRow - 1] = perm[j - 1];
                    perm[j - 1] = tmp;

                    // Each swap flips the sign. MatrixDeterminant multiplies by toggle, because
                    // every row swap negates the determinant.
                    toggle = -toggle;    // adjust the row-swap toggle
                }

                // After the best pivot has been swapped in, a magnitude below 1e-20 is treated as
                // singular. Callers rely on the null: inverse and MatrixDeterminant throw, and
                // solve returns null.
                if (Math.Abs(lum[j][j]) < 1.0E-20)   // if diagonal after swap is zero . . .
                    return null;

                for (int i = j + 1; i <= nrows; i++)
                {
                    // Stores the multiplier in the lower part of lum in place of the eliminated
                    // value. L's unit diagonal is not stored. lower() puts the 1s back, and
                    // HelperSolve assumes them.
                    lum[i][j] /= lum[j][j];
                    // Updates only the columns to the right of the pivot. The columns to the left
                    // already hold multipliers and must not be touched.
                    for (int k = j + 1; k <= ncol; k++)
                        lum[i][k] -= lum[i][j] * lum[j][k];
                }

            } // j

            return lum;
        }

        /// <summary>
        /// Extract lower triangle from a square matrix
        /// </summary>
        /// <returns></returns>
        public Matrix lower()
        {
            int nrows = this.Rows;
            int ncol = this[1].size;
            Matrix result = new Matrix(nrows, ncol);
            // Pairs with upper() to split a decompose result. The diagonal is forced to 1 because
            // L's unit diagonal is not stored.
            for (int i = 1; i <= nrows; i++)
            {
                for (int j = 1; j <= ncol; j++)
                {
                    if (i == j)
                        result[i][j] = 1.0;
                    else if (i > j)
                        result[i][j] = this[i][j];
                }
            }
            return result;

        }

        /// <summary>
        /// Extract upper triangle from a square matrix.
        /// </summary>
        /// <returns></returns>
        public Matrix upper()
        {
            int nrows = this.Rows;
            int ncol = this[1].size;
            Matrix result = new Matrix(nrows, ncol);
            // Keeps the diagonal and everything above it, and leaves zeros below. Together with
            // lower(), it rebuilds L and U from lum.
            for (int i = 1; i <= nrows; i++)
            {
                for (int j = 1; j <= ncol; j++)
                {
                    if (i <= j)
                        result[i][j] = this[i][j];
                }
            }
            return result;
        }

        /// <summary>
        /// Inverse using LUP decomposition
        /// </summary>
        /// <returns></returns>
        public Matrix inverse()
        {
            int n = this.Rows;
            int nCol = this[1].size;
            Matrix result = new Matrix(this);
            // decompose works on its own copy, so this matrix is left unchanged. A null result
            // means a pivot fell below 1e-20, and the inverse is then refused with an exception.
            Matrix lum = decompose(out int[] perm, out int toggle);

            if (lum == null)
                throw new System.Exception(@"Unable to compute inverse");

            Vector b = new Vector(n);
            for (int i = 1; i <= n; ++i)
            {
                for (int j = 1; j <= nCol; ++j)
                {
                    // Builds column i of the identity matrix as seen through the row permutation.
                    // b[j] is 1 only where perm[j-1] equals i. For example, with perm {2,1} and i
                    // = 1, b is (0,1). Solving L*U*x = P*e_i gives column i of the inverse.
                    b[j] = (i == perm[j - 1]) ? 1.0 : 0.0;
                }
                var x = lum.HelperSolve(b);
                // Writes column i of the result. The copy of this made above only supplies the
                // shape, and every cell of it is overwritten here.
                for (int j = 1; j <= nCol; ++j)
                    result[j][i] = x[j];
            }
            return result;
        }

        /// <summary>
        /// Return the Matrix POST MULTIPLIED by the perm array changes.
        /// Best when executed using transpose. 
        /// </summary>
        /// <param name="perm"></param>
        /// <returns></returns>
        public Matrix unPermute(int[] perm)
        {
            Matrix result = new Matrix(this);

            int[] undoPerm = new int[perm.Length];
            for (int i = 0; i < perm.Length; ++i)
            {
                // Builds the inverse permutation: if original row perm[i] moved to position i+1,
                // undoPerm records where to fetch it back from. For example, perm {2,3,1} gives
                // undoPerm {3,1,2}.
                undoPerm[perm[i] - 1] = i + 1;
            }

            for (int i = 1; i <= Rows; ++i)
            {
                // Each result row is taken from the row position given by undoPerm. Every entry of
                // perm must lie between 1 and perm.Length, and perm must be at least as long as
                // Rows.
                result[i] = this[undoPerm[i - 1]];
            }
            return result;
        }

        /// <summary>
        /// Create a permutation matrix
        /// </summary>
        /// <param name="perm"></param>
        /// <returns></returns>
        public static Matrix permArrayToMatrix(int[] perm)
        {
            int n = perm.Length;
            Matrix result = new Matrix(n, n);
            for (int i = 1; i <= n; ++i)
            {
                // Row i gets a single 1, in column perm[i-1]. For example, perm {2,1} gives
                // [[0,1],[1,0]]. Entries must be 1-based column numbers no larger than n.
                result[i][perm[i - 1]] = 1.0;
            }
            return result;
        }

        /// <summary>
        /// Should pre-pivot this matrix to preserve the roles of row/cols.
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public Vector solve(Vector b)
        {
            int n = Rows;
            // This matrix is not changed. A singular matrix gives null rather than an exception.
            Matrix lum = decompose(out int[] perm, out int toggle);

            if (lum == null)
                return null;

            Vector bp = new Vector(b.size);

            for (int rowm1 = 0; rowm1 < n; rowm1++)
            {
                // Reorders b to match the pivoted rows of lum: entry r of bp is entry perm[r-1] of
                // b, as both are 1-based. Without this, the solution would belong to a differently
                // ordered system.
                bp[rowm1 + 1] = b[perm[rowm1]];
            }

            return lum.HelperSolve(bp);

        }

        /// <summary>
        /// Calculate  the determinant
        /// </summary>
        /// <returns></returns>
        public double MatrixDeterminant()
        {
            // finds the determinant of a square matrix
            Matrix lum = decompose(out int[] perm, out int toggle);

            if (lum == null)
                throw new System.Exception(@"Unable to compute MatrixDeterminant");

            // The determinant is the product of U's diagonal times the swap sign. For example,
            // [[0,1],[1,0]] needs one swap, which makes toggle -1. The diagonal is then 1 and 1,
            // so the result is -1.
            double result = toggle;
            for (int i = 1; i <= lum.Rows; ++i)
                result *= lum[i][i];
            return result;
        }

        /// <summary>
        /// Matrix product of two matrices
        /// </summary>
        /// <param name="matrixA"></param>
        /// <param name="matrixB"></param>
        /// <returns></returns>
        public static Matrix Multiply(Matrix matrixA, Matrix matrixB)
        {
            int aRows = matrixA.Rows;
            int aCols = matrixA.Columns;
            int bRows = matrixB.Rows;
            int bCols = matrixB.Columns;

            // The inner dimensions must agree. An exception is thrown before any work is done.
            if (aCols != bRows)
                throw new System.Exception(@"Matrices are not the correct shapes");

            Matrix result = new Matrix(aRows, bCols);
            for (int i = 1; i <= aRows; ++i)
            {
                for (int j = 1; j <= bCols; ++j)
                {
                    // Accumulates into the zero-filled result. For example, a 2x3 times a 3x4
                    // gives a 2x4 result after 24 dot products of length 3.
                    for (int k = 1; k <= aCols; ++k)
                    {
                        result[i][j] += matrixA[i][k] * matrixB[k][j];
                    }
                }
            }
            return result;
        }

        #endregion

        #region Comparability

        public override int GetHashCode()
        {
            // Only the shape, as Equals lets the elements differ by up to 0.001.
            return HashCode.Combine(Rows, Columns);
        }

        public double[][] ToArray()
        {
            // Converts to a 0-based jagged array, one entry per row.
            double[][] output = new double[_rows][];
            for (int i = 0; i < _rows; i++)
            {
                output[i] = _data[i].ToArray();
            }
            return output;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Adds the value of each element of one matrix to the corresponding element of another matrix.
        /// </summary>
        /// <param name="M1"></param>
        /// <param name="M2"></param>
        /// <returns></returns>
        public static Matrix operator +(Matrix M1, Matrix M2)
        {
            int R1 = M1.Rows, C1 = M1.Columns, R2 = M2.Rows, C2 = M2.Columns;
            Matrix M;
            // The 1x1 right operand is checked first, so it is always treated as a scalar, even
            // when the left operand is also 1x1. The order of the branches below decides which
            // broadcast applies when more than one shape matches.
            if (R2 == 1 && C2 == 1)
            { M = M1 + M2[1][1]; }  // adding a single number
            else if (R1 == R2 && C1 == C2)
            {
                // The initial value of 1 is overwritten in every cell.
                M = new Matrix(R1, C1, 1);
                for (int i = 1; i <= R1; i++)
                {
                    for (int j = 1; j <= C1; j++)
                    {
                        M[i][j] = M1[i][j] + M2[i][j];
                    }
                }
            }
            else if (R1 == 1 && C2 == 1) // adding basis values row matrix and column vector
            {
                // A 1xC1 row plus an R2x1 column broadcasts to an R2xC1 result. For example,
                // (1,2,3) plus column (10,20) gives [[11,12,13],[21,22,23]].
                M = new Matrix(R2, C1);
                for (int i = 1; i <= R2; i++)
                    for (int j = 1; j <= C1; j++)
                    { M[i][j] = M1[1][j] + M2[i][1]; }
            }
            else if (R2 == 1 && C1 == C2) // adding basis values row matrix and row vector
            {
                M = new Matrix(R1, C1);
                for (int i = 1; i <= R1; i++)
                    for (int j = 1; j <= C1; j++)
                    { M[i][j] = M1[i][j] + M2[1][j]; }
            }
            else if (C2 == 1 && R1 == R2) // adding basis values col matrix and column vector
            {
                M = new Matrix(R1, C1);
                for (int i = 1; i <= R1; i++)
                    for (int j = 1; j <= C1; j++)
                    { M[i][j] = M1[i][j] + M2[i][1]; }
            }
            else
            {
                throw new System.ArgumentException(@"Matrix addition incompatible with Matrix sizes");
            }
            return M;
        }

        /// <summary>
        /// Perform a logical OR (represented by the '|' symbol) on two matrices - returns 1 if either
        /// are <> 0 otherwise 0.
        /// </summary>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <returns></returns>
        public static Matrix operator |(Matrix m1, Matrix m2)
        {
            if (m1.Rows != m2.Rows || m1.Columns != m2.Columns)
            { throw new System.Exception(@"Matrices are not the same size"); }
            Matrix M = new Matrix(m1.Rows, m1.Columns);
            for (int i = 1; i <= m1.Rows; i++)
            {
                for (int j = 1; j <= m1.Columns; j++)
                {
                    double result = 1;
                    // Magnitudes below 1e-05 count as false. The result is 0 only when both
                    // elements are false.
                    if (Math.Abs(m1[i][j]) < 1e-05 && Math.Abs(m2[i][j]) < 1e-05)
                        result = 0;
                    M[i][j] = result;
                }
            }
            return M;
        }

        /// <summary>
        /// Perform a logical AND (represented by the '&amp;' symbol) on two matrices - returns 1 if both
        /// are <> 0 otherwise 0.
        /// </summary>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <returns></returns>
        public static Matrix operator &(Matrix m1, Matrix m2)
        {
            if (m1.Rows != m2.Rows || m1.Columns != m2.Columns)
            { throw new System.Exception(@"Matrices are not the same size"); }
            Matrix M = new Matrix(m1.Rows, m1.Columns);
            for (int i = 1; i <= m1.Rows; i++)
            {
                for (int j = 1; j <= m1.Columns; j++)
                {
                    double result = 0;
                    // Magnitudes above 1e-05 count as true. A value of exactly 1e-05 counts as
                    // false here, as it does in operator |.
                    if (Math.Abs(m1[i][j]) > 1e-05 && Math.Abs(m2[i][j]) > 1e-05)
                        result = 1;
                    M[i][j] = result;
                }
            }
            return M;
        }

        /// <summary>
        /// Adds the value of the scalar to each element of the matrix.
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Matrix operator +(double scalar, Matrix m)
        {
            Matrix M = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    M[i][j] = scalar + m[i][j];
                }
            }
            return M;
        }

        /// <summary>
        /// Adds the value of each element of the matrix by the specified scalar.
        /// </summary>
        /// <param name="M"></param>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static Matrix operator +(Matrix M, double scalar)
        {
            return scalar + M;
        }

        /// <summary>
        /// Adds the value of each element of one matrix to a vector.
        /// UNUSED.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Matrix old_plus_operator(Matrix m, Vector v)
        {
            int mRows = m.Rows;
            int mCols = m.Columns;
            int vRows = 1;
            int vCols = v.size;

            if (mCols != vRows)
                throw new System.Exception(@"Matrices are not the same size");

            Matrix result = new Matrix(mRows, vCols);
            for (int i = 1; i <= mRows; ++i)
            {
                for (int j = 1; j <= vCols; ++j)
                {
                    for (int k = 1; k <= mCols; ++k)
                    {
                        result[i][j] += m[i][k] + v[j];
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Adds the value of each element of a matrix to the corresponding element of a vector.
        /// </summary>
        /// <param name="M"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Matrix operator +(Matrix M, Vector v)
        {
            int R1 = M.Rows, C1 = M.Columns;
            int C2 = v.size;
            Matrix result = null;
            // Matching the column count is tried first. For a square matrix, the vector is
            // therefore always added along each row (v[j] to column j) and never down the columns.
            if (C1 == C2)
            {
                result = new Matrix(R1, C1);
                for (int i = 1; i <= R1; i++)
                    for (int j = 1; j <= C1; j++)
                    {
                        result[i][j] = M[i][j] + v[j];
                    }
            }
            else if (R1 == C2)
            {
                result = new Matrix(R1, C1);
                for (int j = 1; j <= C1; j++)
                    for (int i = 1; i <= R1; i++)
                    {
                        result[i][j] = M[i][j] + v[i];
                    }
            }
            else
            { throw new System.ArgumentException(@"Matrix addition incompatible with Vector size"); }
            return result;
        }

        /// <summary>
        /// Subtracts the corresponding element of a vector from each element of a matrix.
        /// </summary>
        /// <param name="M"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Matrix operator -(Matrix M, Vector v)
        {
            int R1 = M.Rows, C1 = M.Columns;
            int C2 = v.size;
            Matrix result;
            // Same shape rules as operator + with a vector: the column-count match is tried first.
            if (C1 == C2)
            {
                result = new Matrix(R1, C1);
                for (int i = 1; i <= R1; i++)
                    for (int j = 1; j <= C1; j++)
                    {
                        result[i][j] = M[i][j] - v[j];
                    }
            }
            else if (R1 == C2)
            {
                result = new Matrix(R1, C1);
                for (int j = 1; j <= C1; j++)
                    for (int i = 1; i <= R1; i++)
                    {
                        result[i][j] = M[i][j] - v[i];
                    }
            }
            else
            { throw new System.ArgumentException(@"Matrix subtraction incompatible with Vector size"); }
            return result;
        }


        /// <summary>
        /// Subtracts the value of one matrix from the corresponding elements of another matrix.
        /// </summary>
        /// <param name="M1"></param>
        /// <param name="M2"></param>
        /// <returns></returns>
        public static Matrix operator -(Matrix M1, Matrix M2)
        {
            int R1 = M1.Rows, C1 = M1.Columns, R2 = M2.Rows, C2 = M2.Columns;
            Matrix M;
            // Mirrors operator + in branch order and broadcasting, with the right operand
            // subtracted.
            if (R2 == 1 && C2 == 1)
            { M = M1 - M2[1][1]; }  // subtracting a single number
            else if (R1 == R2 && C1 == C2)
            {
                // The initial value of 1 is overwritten in every cell.
                M = new Matrix(R1, C1, 1);
                for (int i = 1; i <= R1; i++)
                {
                    for (int j = 1; j <= C1; j++)
                    {
                        M[i][j] = M1[i][j] - M2[i][j];
                    }
                }
            }
            else if (R1 == 1 && C2 == 1) // row matrix and column vector
            {
                M = new Matrix(R2, C1);
                for (int i = 1; i <= R2; i++)
                    for (int j = 1; j <= C1; j++)
                    { M[i][j] = M1[1][j] - M2[i][1]; }
            }
            else if (R2 == 1 && C1 == C2) // matrix and row vector
            {
                M = new Matrix(R1, C1);
                for (int i = 1; i <= R1; i++)
                    for (int j = 1; j <= C1; j++)
                    { M[i][j] = M1[i][j] - M2[1][j]; }
            }
            else if (C2 == 1 && R1 == R2) // matrix and column vector
            {
                M = new Matrix(R1, C1);
                for (int i = 1; i <= R1; i++)
                    for (int j = 1; j <= C1; j++)
                    { M[i][j] = M1[i][j] - M2[i][1]; }
            }
            else
            { throw new System.ArgumentException(@"Matrix subtraction incompatible with Matrix sizes"); }
            return M;
        }

        /// <summary>
        /// The size of M2 is read as rows, columns and slices, from 1-based entries of its size
        /// vector.
        /// </summary>
        public static Matrix3D operator -(Matrix M1, Matrix3D M2)
        {
            int R1 = M1.Rows, C1 = M1.Columns;
            Vector sz = M2.size;
            // Convert.ToInt32 rounds the stored double sizes to the nearest integer.
            int R2 = Convert.ToInt32(sz[1]), C2 = Convert.ToInt32(sz[2]), S2 = Convert.ToInt32(sz[3]);

            Matrix3D result;
            if (R2 == 1 && C2 == 1)
            {
                Matrix Mtemp = M1 - M2.pullvalues(1, 1);  // subtracting a single number

                result = new Matrix3D(new Matrix[] { Mtemp });

            }
            else if (R1 == R2 && C1 == C2)
            {
                result = new Matrix3D(new Matrix[] { M1 - M2.getPage(1) });
            }
            else if (R1 == 1 && C2 == 1) // row matrix and column vector
            {
                Matrix Mtemp = M1 - M2.getPage(1);  // Matrix minus Matrix broadcasts the row and column

                result = new Matrix3D(new Matrix[] { Mtemp });
            }
            else if (R2 == 1 && C1 == C2) // matrix and row vector
            {
                throw new System.NotSupportedException(@"Matrix subtraction not supported for these Matrix sizes");
            }
            else if (C2 == 1 && R1 == R2) // matrix and column vector
            {
                throw new System.NotSupportedException(@"Matrix subtraction not supported for these Matrix sizes");
            }
            else if (R1 == R2)
            {
                // Page k holds M1 minus column k of M2's first page.
                result = new Matrix3D(R1, C1, C2);
                Matrix P = M2.getPage(1);
                for (int r = 1; r <= R1; r++)
                    for (int c = 1; c <= C1; c++)
                        for (int k = 1; k <= C2; k++)
                            result.setAt(r, c, k, M1[r][c] - P[r][k]);
            }
            else if (C1 == C2)
            {
                // Page k holds M1 minus row k of M2's first page.
                result = new Matrix3D(R1, C1, R2);
                Matrix P = M2.getPage(1);
                for (int r = 1; r <= R1; r++)
                    for (int c = 1; c <= C1; c++)
                        for (int k = 1; k <= R2; k++)
                            result.setAt(r, c, k, M1[r][c] - P[k][c]);
            }
            else
            { throw new System.ArgumentException(@"Matrix subtraction incompatible with Matrix sizes"); }
            return result;
        }

        /// <summary>
        /// Subtracts the value of one matrix from the corresponding elements of another matrix.
        /// </summary>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <returns></returns>
        public static Matrix old_minus_operator(Matrix m1, Matrix m2)
        {
            if (m1.Rows != m2.Rows || m1.Columns != m2.Columns)
            { throw new System.Exception(@"Matrices are not the same size"); }
            Matrix M = new Matrix(m1.Rows, m1.Columns);
            for (int i = 1; i <= m1.Rows; i++)
            {
                for (int j = 1; j <= m1.Columns; j++)
                {
                    M[i][j] = m1[i][j] - m2[i][j];
                }
            }
            return M;
        }

        /// <summary>
        /// Subtracts the value of each element of a matrix from the specified scalar.
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Matrix operator -(double scalar, Matrix m)
        {
            Matrix M = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    M[i][j] = scalar - m[i][j];
                }
            }
            return M;
        }

        /// <summary>
        /// Negation
        /// </summary>
        /// <param name="m"></param>
        public static Matrix operator -(Matrix m)
        {
            // Element-wise negation into a new matrix; the operand is left unchanged.
            Matrix pM = new Matrix(m.Rows, m.Columns);

            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    pM[i][j] = -m[i][j];
                }
            }
            return pM;
        }


        /// <summary>
        /// Subtracts the value of the scalar from each element.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static Matrix operator -(Matrix m, double scalar)
        {
            Matrix M = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    M[i][j] = m[i][j] - scalar;
                }
            }
            return M;
        }

        /// <summary>
        /// Multiply two matrices point by point
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public Matrix pointMult(Matrix m)
        {
            // Shapes must match exactly; there is no broadcasting.
            if (Rows != m.Rows || Columns != m.Columns)
                throw new System.Exception(@"Matrices are not the same size");

            Matrix result = new Matrix(Rows, Columns);
            for (int i = 1; i <= Rows; ++i)
                for (int j = 1; j <= Columns; ++j)
                    result[i][j] = this[i][j] * m[i][j];
            return result;
        }

        /// <summary>
        /// Performs a matrix multiplication operation between two matrices.
        /// </summary>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <returns></returns>
        public static Matrix operator *(Matrix m1, Matrix m2)  // matrix multiplication
        {
            return Matrix.Multiply(m1, m2);
        }

        /// <summary>
        /// Multiplies elements of the matrix by the scalar.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static Matrix operator *(Matrix m, double scalar)
        {
            return scalar * m;
        }

        /// <summary>
        /// Multiplies elements of the matrix by the scalar.
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Matrix operator *(double scalar, Matrix m)  // Multiply matrix by a scalar
        {
            Matrix M = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    M[i][j] = m[i][j] * scalar;
                }
            }
            return M;
        }

        /// <summary>
        /// Multiplies elements of each matrix row by elements of the vector.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Matrix operator *(Matrix m, Vector v)
        {
            int mRows = m.Rows;
            int mCols = m.Columns;
            int vRows = 1;
            int vCols = v.size;

            // Only a single-column matrix is accepted. The result is then the outer product, with
            // cell (i,j) equal to m[i][1] * v[j].
            if (mCols != vRows)
                throw new System.Exception(@"Matrices are not the same size");

            Matrix result = new Matrix(mRows, vCols);
            for (int i = 1; i <= mRows; ++i)
            {
                for (int j = 1; j <= vCols; ++j)
                {
                    for (int k = 1; k <= mCols; ++k)
                    {
                        result[i][j] += m[i][k] * v[j];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Divides element one by element two in a Matrix (Point division)
        /// This is not matrix division - which does not exist as a concept separate from multiplication
        /// </summary>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <returns></returns>
        public static Matrix operator /(Matrix m1, Matrix m2)
        {
            return m1.pointDiv(m2);
        }

        /// <summary>
        /// Divide one matrix by another
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public Matrix pointDiv(Matrix m)
        {
            if (Rows != m.Rows || Columns != m.Columns)
                throw new System.Exception(@"Matrices are not the same size");

            Matrix result = new Matrix(Rows, Columns);
            for (int i = 1; i <= Rows; ++i)
            {
                for (int j = 1; j <= Columns; ++j)
                {
                    double denominator = m[i][j];
                    // A zero divisor gives +Infinity even for a zero or negative numerator, so 0/0
                    // is +Infinity here rather than NaN.
                    result[i][j] = denominator != 0 ? this[i][j] / denominator : double.PositiveInfinity;
                }
            }
            return result;
        }

        /// <summary>
        /// Divide a scalar by each element of a matrix
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Matrix operator /(double scalar, Matrix m)
        {
            Matrix M = null;
            // A zero scalar gives +Infinity in every cell, whatever the signs of the elements. An
            // infinite scalar does the same.
            if (scalar == 0.0)  // treat 0.0 as a special case - result is all infinites
            {
                M = new Matrix(m.Rows, m.Columns, double.PositiveInfinity);
            }
            else if (double.IsInfinity(scalar))
            {
                M = new Matrix(m.Rows, m.Columns, double.PositiveInfinity);
            }
            else
            {
                M = new Matrix(m.Rows, m.Columns);
                for (int i = 1; i <= m.Rows; i++)
                {
                    for (int j = 1; j <= m.Columns; j++)
                    {
                        double value = 0;
                        double mValue = m[i][j];
                        // Infinite or NaN elements give 0 instead of a division result. A zero
                        // element still divides normally, giving an infinity of the scalar's sign.
                        if (!double.IsInfinity(mValue) && !double.IsNaN(mValue))
                            value = scalar / m[i][j];

                        M[i][j] = value;
                    }
                }
            }
            return M;
        }

        /// <summary>
        /// Divide matrix by scalar
        /// </summary>
        /// <param name="m"></param>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static Matrix operator /(Matrix m, double scalar)
        {
            Matrix M = null;
            // Division by zero gives +Infinity everywhere, ignoring element signs. Division by an
            // infinite scalar also gives +Infinity rather than 0.
            if (scalar == 0.0)  // treat 0.0 as a special case - result is all infinites
            {
                M = new Matrix(m.Rows, m.Columns, double.PositiveInfinity);
            }
            else if (double.IsInfinity(scalar))
            {
                M = new Matrix(m.Rows, m.Columns, double.PositiveInfinity);
            }
            else
            {
                M = new Matrix(m.Rows, m.Columns);
                for (int i = 1; i <= m.Rows; i++)
                {
                    for (int j = 1; j <= m.Columns; j++)
                    {
                        double value = 0;
                        double mValue = m[i][j];
                        // Infinite or NaN elements give 0 in the result rather than being divided.
                        if (!double.IsInfinity(mValue) && !double.IsNaN(mValue))
                            value = m[i][j] / scalar;

                        M[i][j] = value;
                    }
                }
            }
            return M;
        }

        /// <summary>
        /// Raise the scalar to the power of each element of the matrix.
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Matrix operator ^(double scalar, Matrix m) 
        {
            Matrix M = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    M[i][j] = Math.Pow(scalar, m[i][j]);
                }
            }
            return M;
        }

        /// <summary>
        /// Raise each element of the matrix to the power of the scalar.
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Matrix operator ^(Matrix m, double scalar)
        {
            Matrix M = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    M[i][j] = Math.Pow(m[i][j], scalar);
                }
            }
            return M;
        }

        /// <summary>
        /// Returns a logical matrix O/1 indicating whether elements of m1 are greater than the corresponding
        /// element of M2.
        /// </summary>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <returns></returns>
        public static Matrix operator >(Matrix m1, Matrix m2)
        {
            if (m1.Rows != m2.Rows || m1.Columns != m2.Columns)
            { throw new System.Exception(@"Matrices are not the same size"); }
            Matrix result = new Matrix(m1.Rows, m1.Columns);
            for (int i = 1; i <= m1.Rows; i++)
            {
                for (int j = 1; j <= m1.Columns; j++)
                {
                    // Any comparison involving NaN is false, so NaN elements give 0.
                    result[i][j] = m1[i][j] > m2[i][j] ? 1.0 : 0.0;
                }
            }
            return result;
        }


        /// <summary>
        /// Returns a logical matrix O/1 indicating whether elements of m1 are less than the corresponding
        /// element of M2.
        /// </summary>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <returns></returns>
        public static Matrix operator <(Matrix m1, Matrix m2)
        {
            if (m1.Rows != m2.Rows || m1.Columns != m2.Columns)
            { throw new System.Exception(@"Matrices are not the same size"); }
            Matrix result = new Matrix(m1.Rows, m1.Columns);
            for (int i = 1; i <= m1.Rows; i++)
            {
                for (int j = 1; j <= m1.Columns; j++)
                {
                    result[i][j] = m1[i][j] < m2[i][j] ? 1.0 : 0.0;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a logical matrix O/1 indicating whether elements of m are less than the
        /// scalar.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static Matrix operator <(Matrix m, double scalar)
        {
            Matrix result = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    result[i][j] = m[i][j] < scalar ? 1.0 : 0.0;
                }
            }
            return result;
        }


        /// <summary>
        /// Returns a logical matrix O/1 indicating whether the scalar is less than the elements
        /// of m.
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Matrix operator <(double scalar, Matrix m)
        {
            Matrix result = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    result[i][j] = scalar < m[i][j] ? 1.0 : 0.0;
                }
            }
            return result;
        }


        /// <summary>
        /// Returns a logical matrix O/1 indicating whether the scalar is greater than the elements
        /// of m.
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Matrix operator >(double scalar, Matrix m)
        {
            Matrix result = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    result[i][j] = scalar > m[i][j] ? 1.0 : 0.0;
                }
            }
            return result;
        }



        /// <summary>
        /// Returns a logical matrix O/1 indicating whether elements of m are greater than the
        /// scalar.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static Matrix operator >(Matrix m, double scalar)
        {
            Matrix result = new Matrix(m.Rows, m.Columns);
            for (int i = 1; i <= m.Rows; i++)
            {
                for (int j = 1; j <= m.Columns; j++)
                {
                    result[i][j] = m[i][j] > scalar ? 1.0 : 0.0;
                }
            }
            return result;
        }

        /// <summary>
        /// Point by point raising one matrix to the power of another of the same dims.
        /// </summary>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <returns></returns>
        public static Matrix pointPow(Matrix m1, Matrix m2)
        {
            if (m1.Rows != m2.Rows || m1.Columns != m2.Columns)
            { throw new System.Exception(@"Matrices are not the same size"); }
            Matrix M = new Matrix(m1.Rows, m1.Columns);
            for (int i = 1; i <= m1.Rows; i++)
            {
                for (int j = 1; j <= m1.Columns; j++)
                {
                    M[i][j] = Math.Pow(m1[i][j], m2[i][j]);
                }
            }
            return M;
        }


        /// <summary>
        /// Determine whether one matrix's elements are equal to another.
        /// </summary>
        /// <param name="objA"></param>
        /// <param name="objB"></param>
        /// <returns>TRUE if the two matrices' elements are equal (using a minimum delta)</returns>
        public static bool operator ==(Matrix objA, Matrix objB)
        {
            // Reference checks go through System.Object so that this operator does not call
            // itself. Two nulls are equal, one null is unequal, and otherwise the element-wise
            // Equals decides.
            if (((System.Object)objA == null) || ((System.Object)objB == null))
            {
                bool result = true;
                if (((System.Object)objA == null) && ((System.Object)objB != null))
                {
                    result = false;
                }
                else if (((System.Object)objA != null) && ((System.Object)objB == null))
                {
                    result = false;
                }
                return result;
            }
            return objA.Equals(objB);
        }


        /// <summary>
        /// Determine whether one matrix's elements are not equal to another.
        /// </summary>
        /// <param name="objA"></param>
        /// <param name="objB"></param>
        /// <returns></returns>
        public static bool operator !=(Matrix objA, Matrix objB)
        {
            // Defined through ==, so the same null handling and tolerance apply.
            return !(objA == objB);
        }

        public override bool Equals(object obj)
        {
            Matrix M = (Matrix)obj;
            if (obj == null)
                return false;

            int rows = _data.Length;
            int cols = Columns;
            int otherRows = M.Rows;
            int otherCols = M.Columns;

            if (rows != otherRows || cols != otherCols)
                return false;

            for (int row = 1; row <= rows; row++)
            {
                for (int col = 1; col <= cols; col++)
                {
                    // Strictly greater than, so a difference of exactly 0.001 still counts as
                    // equal. A NaN on either side compares false here, so NaN elements do not by
                    // themselves make the matrices unequal.
                    if (Math.Abs(this[row][col] - M[row][col]) > DoubleExtensions.epsilon)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Display matrix elements as array for pasting into C# code.
        /// </summary>
        public string ToCSharpString()
        {
            StringBuilder output = new StringBuilder();
            output.Append("new double[][] {");
            for (int i = 1; i <= Rows; ++i)
            {
                output.Append("new double[] { ");
                for (int j = 1; j <= this[i].size; ++j)
                {
                    // Three decimals, padded to width 8. A trailing comma follows each value,
                    // which C# array initializers accept.
                    output.Append((this[i][j].ToString("F3").PadLeft(8) + ", "));
                }
                output.AppendLine(" }, ");
            }
            output.AppendLine("}");
            return output.ToString();
        }


        /// <summary>
        /// Displays matrix elements as rows with maximum of 4DP accuracy
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The header shows the size as |rows,cols|. Values follow with four decimals, padded
            // to width 8, one row per line.
            StringBuilder output = new StringBuilder(string.Format(@"|{0},{1}|, {{", Rows, Columns));
            for (int row = 1; row <= Rows; ++row)
            {
                for (int col = 1; col <= this[row].size; ++col)
                {
                    output.Append((this[row][col].ToString("F4").PadLeft(8) + " "));
                }
                output.AppendLine(" }, ");
            }
            return output.ToString();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Solve linear system
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        Vector HelperSolve(Vector b)
        {
            // solve luMatrix * x = b
            int n = Rows;
            int nCol = this[1].size;
            // Works on a copy of b. The forward and back sweeps overwrite it in place until it
            // holds x.
            Vector x = new Vector(b);
            // Forward substitution with the unit-diagonal L stored below the diagonal, so no
            // division is needed. Row 1 is already final, which is why the loop starts at row 2.
            for (int i = 2; i <= n; ++i)
            {
                double sum = x[i];
                for (int j = 1; j < i; ++j)
                    sum -= this[i][j] * x[j];
                x[i] = sum;
            }

            // Back substitution starts from the last row, where U has a single term.
            x[n] /= this[n][n];

            // Each row subtracts the already solved unknowns to its right, then divides by U's
            // diagonal. decompose guarantees that diagonal is not below 1e-20.
            for (int i = n - 1; i > 0; --i)
            {
                double sum = x[i];
                for (int j = i + 1; j <= nCol; ++j)
                    sum -= this[i][j] * x[j];
                x[i] = sum / this[i][i];
            }
            return x;
        }

        #endregion

    }
}

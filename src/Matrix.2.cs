/*
 * Stores a rows × columns × depth block of doubles as a stack of two-dimensional pages and
 * converts it to and from Matrix and Vector. Those types are indexed from 1 here, while the
 * backing array starts at 0, so every row, column, page or depth argument has one subtracted
 * before use. Pages can be built from a Matrix array, copied in and out one at a time, or reduced
 * page by page with Matrix.std. Random fills come from SecureRandomGenerator, which turns
 * cryptographic random bytes into doubles in [0, 1) or bounded unsigned integers, and MatrixUtils
 * builds evenly spaced vectors.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TaldaRa.Calc
{
	#region Matrix3D
	public class Matrix3D
	{
		int _rows, _cols, _depth;
		double[,,] _data;
		/// <summary>
		/// rand uses this to set the sizes and allocate _data itself, without filling a value
		/// first.
		/// </summary>
		private Matrix3D()
		{
		}
		public Matrix3D(int rows, int cols, int depth)
			: this(rows, cols, depth, 0.0)
		{

		}
		/// <summary>
		/// Makes a deep copy: a new array is allocated and filled element by element, so later
		/// changes to either object don't affect the other.
		/// </summary>
		public Matrix3D(Matrix3D other)
		{
			_rows = other._rows;
			_cols = other._cols;
			_depth = other._depth;

			_data = new double[_rows, _cols, _depth];

			for (int r = 0; r < _rows; r++)
				for (int c = 0; c < _cols; c++)
					for (int d = 0; d < _depth; d++)
						_data[r, c, d] = other._data[r, c, d];
		}
		/// <summary>
		/// Each Matrix becomes one page in array order, so matricies[k] becomes page k + 1, and the
		/// row and column counts come from the first matrix. An empty array gives a 0 × 0 × 0
		/// object instead of an error.
		/// </summary>
		public Matrix3D(Matrix[] matricies)
		{
			if (matricies.Length == 0)
			{
				_rows = 0;
				_cols = 0;
				_depth = 0;
				_data = new double[_rows, _cols, _depth];
				return;
			}

			var first = matricies[0];
			_rows = first.Rows;
			_cols = first.Columns;
			_depth = matricies.Length;
			_data = new double[_rows, _cols, _depth];
			for (int d = 1; d <= _depth; d++)
			{
				var M = matricies[d - 1];
				for (int r = 1; r <= _rows; r++)
					for (int c = 1; c <= _cols; c++)
						_data[r - 1, c - 1, d - 1] = M[r][c];
			}
		}
		public Matrix3D(int rows, int cols, int depth, double initialValue)
		{
			_rows = rows;
			_cols = cols;
			_depth = depth;

			_data = new double[rows, cols, depth];
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
					for (int d = 0; d < depth; d++)
						_data[r, c, d] = initialValue;
		}
		/// <summary>
		/// Fills page by page, and within a page row by row. For 2 × 2 × 2 with data 1..8, page 1
		/// is [1 2; 3 4] and page 2 is [5 6; 7 8]. The length check runs before any field is set,
		/// so a mismatch throws InvalidOperationException and no object is built.
		/// </summary>
		public Matrix3D(int rows, int cols, int depth, double[] data)
		{
			int n = 0;
			if (rows * cols * depth != data.Length)
				throw new InvalidOperationException("data size does not match the indicies");
			_rows = rows;
			_cols = cols;
			_depth = depth;

			_data = new double[rows, cols, depth];
			for (int d = 0; d < depth; d++)
				for (int r = 0; r < rows; r++)
					for (int c = 0; c < cols; c++)
						_data[r, c, d] = data[n++];
		}
		/// <summary>
		/// Returns a cols × rows Matrix holding the transpose of the first page only, which is
		/// depth index 0. Other pages are ignored and this object is not changed.
		/// </summary>
		public Matrix T
		{
			get
			{
				var M = new Matrix(_cols, _rows);
				for (int r = 0; r < _rows; r++)
				{
					for (int c = 0; c < _cols; c++)
					{
						var val = _data[r, c, 0];
						M[c + 1][r + 1] = val;
					}
				}
				return M;
			}
		}
		#region Special Matrix Types
		public static Matrix3D Identity(int rows)
		{
			return new Matrix3D(rows, rows, rows, 1.0);
		}
		public static Matrix3D zeros(int rows, int cols, int depth)
		{
			return new Matrix3D(rows, cols, depth, 0.0);
		}
		public static Matrix3D ones(int rows, int cols, int depth)
		{
			return new Matrix3D(rows, cols, depth, 1.0);
		}
		public static Matrix3D rand(int rows, int cols, int depth)
		{
			var M3D = new Matrix3D()
			{
				_rows = rows,
				_cols = cols,
				_depth = depth
			};

			M3D._data = new double[rows, cols, depth];
			for (int d = 0; d < depth; d++)
				for (int r = 0; r < rows; r++)
					for (int c = 0; c < cols; c++)
						M3D._data[r, c, d] = SecureRandomGenerator.NextDouble();
			return M3D;
		}
		#endregion
		public static explicit operator Matrix3D(double scalar)
		{
			var M = new Matrix3D(1, 1, 1);
			M._data[0, 0, 0] = scalar;
			return M;
		}
		public Vector size { get { return new Vector(new double[] { _rows, _cols, _depth }); } }
		public Vector pullvalues(int row, int col)
		{
			var vector = new Vector(_depth);
			for (int depth = 0; depth < _depth; depth++)
			{
				var val = _data[row - 1, col - 1, depth];
				vector[depth + 1] = val;
			}
			return vector;
		}
		/// <summary>
		/// Returns a full copy with the same shape; no dimension is removed.
		/// </summary>
		public Matrix3D squeeze()
		{
			return new Matrix3D(this);
		}
		public Matrix3D std()
		{
			return std(0, 1);
		}
		public Matrix3D std(int opt)
		{
			return std(opt, 1);
		}
		/// <summary>
		/// Copies each page into a Matrix and reduces it with that Matrix's std(opt, dimension).
		/// Dimension 1 gives one value per column, shaped 1 × cols × depth; any other value gives
		/// one per row, shaped rows × 1 × depth. The shorter overloads pass opt 0 and dimension 1.
		/// </summary>
		public Matrix3D std(int opt, int dimension)
		{
			var stdM = dimension == 1 ? new Matrix3D(1, _cols, _depth) : new Matrix3D(_rows, 1, _depth);
			for (int depth = 0; depth < _depth; depth++)
			{
				var M = new Matrix(_rows, _cols);
				for (int r = 0; r < _rows; r++)
					for (int c = 0; c < _cols; c++)
						M[r + 1][c + 1] = _data[r, c, depth];

				var stdD = M.std(opt, dimension);
				if (dimension == 1)
					for (int c = 0; c < _cols; c++)
						stdM._data[0, c, depth] = stdD[c + 1];
				else
					for (int r = 0; r < _rows; r++)
						stdM._data[r, 0, depth] = stdD[r + 1];
			}

			return stdM;
		}
		/// <summary>
		/// M's shape must equal the page shape, or InvalidOperationException is thrown before
		/// anything is written. A page number outside 1..depth throws IndexOutOfRangeException from
		/// the array.
		/// </summary>
		public void setPage(int pageBase1, Matrix M)
		{
			var page = pageBase1 - 1;
			if (M.Rows != _rows || M.Columns != _cols)
				throw new InvalidOperationException("Page size incompatible with Matrix3D size");
			for (int r = 1; r <= _rows; r++)
				for (int c = 1; c <= _cols; c++)
					_data[r - 1, c - 1, page] = M[r][c];
		}
		public Matrix getPage(int pageBase1)
		{
			var page = pageBase1 - 1;
			var M = new Matrix(_rows, _cols);
			for (int r = 1; r <= _rows; r++)
				for (int c = 1; c <= _cols; c++)
					M[r][c] = _data[r - 1, c - 1, page];
			return M;
		}
		/// <summary>
		/// For column i, row M[i] supplies that column's depth values, and element j of that row
		/// goes to page j. M must therefore have at least cols rows, each with at least depth
		/// entries.
		/// </summary>
		public void setRowValue(int rowBase1, Matrix M)
		{
			var row = rowBase1 - 1;

			for (int i = 1; i <= _cols; i++)
			{
				var vector = M[i];
				for (int j = 1; j <= _depth; j++)
				{
					_data[row, i - 1, j - 1] = vector[j];
				}
			}
		}
		public void setRowValue(int rowBase1, int colBase1, Vector v)
		{
			for (int d = 0; d < _depth; d++)
				_data[rowBase1 - 1, colBase1 - 1, d] = v[d + 1];
		}
		public void setAt(int rowBase1, int colBase1, int depthBase1, double val)
		{
			_data[rowBase1 - 1, colBase1 - 1, depthBase1 - 1] = val;
		}
		public static bool operator ==(Matrix3D objA, Matrix3D objB)
		{
			if (((object)objA == null || (object)objB == null))
			{
				var result = true;
				if ((object)objA == null && (object)objB != null)
					result = false;
				else if ((object)objA != null && (object)objB == null)
					result = false;
				return result;
			}
			return objA.Equals(objB);
		}

		public static bool operator !=(Matrix3D objA, Matrix3D objB)
		{
			if (((object)objA == null || (object)objB == null))
			{
				var result = false;
				if ((object)objA == null && (object)objB != null)
					result = true;
				else if ((object)objA != null && (object)objB == null)
					result = true;
				return result;
			}
			return !objA.Equals(objB);
		}

		/// <summary>
		/// Sizes must match exactly. Elements count as equal only when they differ by less than
		/// DoubleExtensions.epsilon, because a difference equal to it already returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			var other = obj as Matrix3D;
			if (other == null)
				return false;

			if (_rows != other._rows || _cols != other._cols || _depth != other._depth)
				return false;
			for (int d = 0; d < _depth; d++)
				for (int r = 0; r < _rows; r++)
					for (int c = 0; c < _cols; c++)
						if (Math.Abs(_data[r, c, d] - other._data[r, c, d]) >= DoubleExtensions.epsilon)
							return false;
			return true;
		}

		public override int GetHashCode()
		{
			// Only the sizes, as Equals lets the elements differ by up to 0.001.
			return HashCode.Combine(_rows, _cols, _depth);
		}
		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.AppendLine("ans =");
			builder.AppendLine("");
			for (int d = 0; d < _depth; d++)
			{
				builder.AppendLine(string.Format("ans(:,:,{0}) =", d + 1));
				builder.AppendLine("");
				for (int r = 0; r < _rows; r++)
				{
					for (int c = 0; c < _cols; c++)
					{
						if (c > 0)
							builder.Append(", ");
						var value = _data[r, c, d];
						builder.Append(value.ToString("F6"));
					}
					builder.AppendLine("");
				}
				builder.AppendLine("");
			}
			return builder.ToString();
		}
	}

	#endregion

	#region MatrixUtils
	public class MatrixUtils
	{
		/// <summary>
		/// The first value is start, and each later value adds (end - start) / (count - 1). For (0,
		/// 1, 5) the step is 0.25, giving 0, 0.25, 0.5, 0.75, 1. The loop stops once count values
		/// are written, so a count of one gives just start. A count of zero or less returns an empty
		/// vector.
		/// </summary>
		public static Vector linspace(double start, double end, int count)
		{
			var vector = new Vector(Math.Max(count, 0));
			if (count > 0)
			{
				double val = start;
				// With count 1 this divides by zero, but the loop never runs, so delta is never
				// used.
				double delta = (end - start) / (count - 1);
				int pos = 1;
				vector[1] = start;
				while (pos < count)
				{
					val += delta;
					vector[++pos] = val;
				}
			}
			return vector;
		}
	}
	#endregion

	#region SecureRandomGenerator
	public static class SecureRandomGenerator
	{
		static readonly RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();

		public static double NextDouble()
		{
			var bytes = new byte[8];
			_rng.GetBytes(bytes);
			// Dividing the 64 random bits by 2^11 keeps the top 53, an integer in 0..2^53 − 1 that
			// a double holds exactly. Dividing by 2^53 then maps it into [0, 1), never reaching 1.
			ulong ul = BitConverter.ToUInt64(bytes, 0) / (1u << 11);
			const double two53 = 1L << 53;
			return ul / two53;
		}

		public static uint Next(uint max)
		{
			var bytes = new byte[4];
			_rng.GetBytes(bytes);
			// The remainder lies in 0..max − 1; a max of zero throws DivideByZeroException.
			uint val = BitConverter.ToUInt32(bytes, 0) % max;
			return val;
		}
	}
	#endregion
}

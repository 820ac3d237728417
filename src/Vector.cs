/*
 * Wraps an array of doubles behind an indexer that starts at 1 and provides MATLAB-style
 * operations on it. These cover element-wise arithmetic, comparisons that yield 1.0/0.0 masks,
 * summary statistics, slicing and conversions. Nearly every operation allocates and returns a new
 * Vector; only the indexer setters and resize change an instance in place. Operations that take
 * two vectors throw when their sizes differ. Near-zero tests and equality use
 * DoubleExtensions.epsilon, and rand and jitter draw from SecureRandomGenerator.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TaldaRa.Calc
{
	#region delegate
	/// <summary>
	/// sum(callback) adds the callback's results and filter returns them one per element, so
	/// neither drops any element.
	/// </summary>
	public delegate double CheckValueCallback(double value);
	#endregion

	public class Vector
	{
		double[] _data;

		#region constructors
		public Vector(int elements)
			: this(elements, 0.0)
		{

		}
		/// <summary>
		/// A negative count makes the array allocation throw OverflowException.
		/// </summary>
		public Vector(int elements, double value)
		{
			_data = new double[elements];
			for (int n = 0; n < elements; n++)
				_data[n] = value;


		}
		public Vector(Vector vector)
			: this(vector._data)
		{
		}
		/// <summary>
		/// Concatenates the vectors in array order. The first pass only totals their sizes, so the
		/// result is allocated once.
		/// </summary>
		public Vector(Vector[] vectorList)
		{
			int size = 0;
			for (int v = 0; v < vectorList.Length; v++)
				size += vectorList[v].size;
			_data = new double[size];

			int n = 0;
			for (int v = 0; v < vectorList.Length; v++)
			{
				var vect = vectorList[v];
				for (int i = 0; i < vect.size; i++)
					_data[n++] = vect[i + 1];
			}
		}
		public Vector(int[] data)
		{
			_data = new double[data.Length];
			for (int n = 0; n < data.Length; n++)
				_data[n] = data[n];

		}
		public Vector(float[] data)
		{
			_data = new double[data.Length];
			for (int n = 0; n < data.Length; n++)
				_data[n] = data[n];

		}
		/// <summary>
		/// Copies the array, so the caller's array and this vector don't share storage; null gives
		/// an empty vector.
		/// </summary>
		public Vector(double[] data)
		{
			if (data != null)
			{
				_data = new double[data.Length];
				for (int n = 0; n < data.Length; n++)
					_data[n] = data[n];
			}
			else
				_data = new double[0];
		}
		/// <summary>
		/// Builds an inclusive integer range: (3, 6) gives 3, 4, 5, 6, and end = start − 1 gives an
		/// empty vector.
		/// </summary>
		public Vector(int start, int end)
		{
			int size = end - start + 1;
			_data = new double[size];
			var value = start;

			for (int n = 0; n < size; n++)
				_data[n] = value++;



		}
		#endregion
		public static explicit operator Vector(double scalar)
		{
			return new Vector(1) { [1] = scalar };
		}
		public int size { get { return _data.Length; } }
		/// <summary>
		/// Index 1 is the first element; 0, or anything above size, throws IndexOutOfRangeException
		/// from the array.
		/// </summary>
		public double this[int indexBase1]
		{
			get
			{
				int index = indexBase1 - 1;
				return _data[index];
			}
			set
			{
				int index = indexBase1 - 1;
				_data[index] = value;
			}
		}
		public double this[long indexBase1]
		{
			get
			{
				long index = indexBase1 - 1;
				return _data[index];
			}
			set
			{
				long index = indexBase1 - 1;
				_data[index] = value;
			}
		}
		/// <summary>
		/// No row or column orientation is stored, so the transpose is just a copy.
		/// </summary>
		public Vector T { get { return new Vector(this); } }
		#region Numerical methods
		public Vector squeeze()
		{
			return new Vector(this);
		}
		/// <summary>
		/// Keeps the first min(size, newSize) values and fills any new tail with zeros. [1, 2, 3]
		/// resized to 5 is [1, 2, 3, 0, 0], and resized to 2 is [1, 2].
		/// </summary>
		public void resize(int newSize)
		{
			var data = new double[newSize];
			var len = Math.Min(size, newSize);
			for (int n = 0; n < len; n++)
				data[n] = _data[n];
			_data = data;
		}
		#region Special vector types
		/// <summary>
		/// The cast truncates the count toward zero, so 3.7 gives three elements.
		/// </summary>
		public static Vector zeros(double elements)
		{
			return new Vector((int)elements, 0.0);
		}
		public static Vector ones(int elements)
		{
			return new Vector(elements, 1.0);
		}
		public static Vector rand(int elements)
		{
			var vect = new Vector(elements);

			for (int n = 1; n <= elements; n++)
				vect[n] = SecureRandomGenerator.NextDouble();
			return vect;
		}
		#endregion
		public Vector select(int startBase1, int endBase1)
		{
			return select(startBase1, 1, endBase1);
		}
		/// <summary>
		/// Both ends are inclusive, start at 1 and must lie in 1..size, and a non-positive
		/// increment returns an empty vector. The count is (end − start) / increment + 1 with
		/// integer division. Start 2, increment 3, end 9 gives 7 / 3 + 1 = 3 elements, taken from
		/// positions 2, 5 and 8, so end is skipped when the step doesn't land on it.
		/// </summary>
		public Vector select(int start, int increment, int end)
		{
			if (start < 1 || end < 1 || start > _data.Length || end > _data.Length)
				throw new Exception("Values are outside the vector ends");
			if (increment <= 0)
				return new Vector(0);
			var total = (end - start) / increment + 1;
			var vector = new Vector(total);

			for (int i = 1, ix = start; i <= total; i++, ix += increment)
				vector[i] = this[ix];

			return vector;
		}
		#region sum, abs diff funcs
		/// <summary>
		/// Counts elements whose magnitude is at most DoubleExtensions.epsilon and returns the
		/// count as a double.
		/// </summary>
		public double zeroCount()
		{
			int count = 0;
			for (int n = 0; n < _data.Length; n++)
				if (Math.Abs(_data[n]) <= DoubleExtensions.epsilon)
					count++;
			return count;
		}
		public double sum()
		{
			double val = 0;
			for (int n = 0; n < _data.Length; n++)
				val += _data[n];
			return val;
		}
		public double sum(CheckValueCallback comparison)
		{
			double val = 0;
			if (comparison != null)
				for (int n = 0; n < _data.Length; n++)
					val += comparison(_data[n]);
			return val;
		}
		public Vector filter(CheckValueCallback comparison)
		{
			var list = new List<double>();
			if (comparison != null)
				for (int n = 0; n < _data.Length; n++)
					list.Add(comparison(_data[n]));
			return new Vector(list.ToArray());
		}
		public Vector abs()
		{
			var vector = new Vector(size);
			for (int n = 1; n <= size; n++)
			{
				var val = this[n];
				if (val < 0)
					val = -val;
				vector[n] = val;
			}
			return vector;
		}
		/// <summary>
		/// Takes differences of neighbours: [1, 4, 9] gives [3, 5], and fewer than two elements
		/// give an empty vector.
		/// </summary>
		public Vector diff()
		{
			if (size < 2)
				return new Vector(0);
			var vector = new Vector(size - 1);
			for (int n = 1; n < size; n++)
				vector[n] = this[n + 1] - this[n];
			return vector;
		}
		public Vector isnan()
		{
			var vector = new Vector(size);
			for (int n = 1; n <= size; n++)
			{
				var value = Double.IsNaN(this[n]) ? 1.0 : 0.0;
				vector[n] = value;
			}
			return vector;
		}
		public Vector isinf()
		{
			var vector = new Vector(size);
			for (int n = 1; n <= size; n++)
			{
				var value = Double.IsInfinity(this[n]) ? 1.0 : 0.0;
				vector[n] = value;
			}
			return vector;
		}
		/// <summary>
		/// Values of 0 or below are replaced by 1 before the logarithm, so they map to 0: [100, 0,
		/// -5] gives [2, 0, 0].
		/// </summary>
		public Vector log10()
		{
			var vector = new Vector(size);
			for (int n = 1; n <= size; n++)
			{
				var val = this[n];
				if (val <= 0)
					val = 1;
				var result = Math.Log10(val);
				vector[n] = result;
			}
			return vector;
		}
		/// <summary>
		/// Any value failing val &gt;= 0, whether negative or NaN, becomes positive infinity
		/// instead of NaN.
		/// </summary>
		public Vector sqrt()
		{
			var vector = new Vector(size);
			for (int n = 1; n <= size; n++)
			{
				var val = this[n];
				var result = Double.PositiveInfinity;
				if (val >= 0)
					result = Math.Sqrt(val);
				vector[n] = result;
			}
			return vector;
		}
		#endregion
		#region findings property
		public double mean()
		{
			var val = 0.0;
			if (_data.Length != 0)
			{
				double sum = 0;
				for (int n = 0; n < _data.Length; n++)
					sum += _data[n];
				val = sum / _data.Length;
			}
			return val;
		}
		public double std()
		{
			return std(0);
		}
		/// <summary>
		/// opt selects the divisor n − 1 + opt: 0 gives the sample form and 1 the population form.
		/// For [2, 4, 6] the squared deviations sum to 8, so opt 0 gives sqrt(8 / 2) = 2 and opt 1
		/// gives sqrt(8 / 3) ≈ 1.633. An empty vector gives 0, and a single element with opt 0
		/// divides 0 by 0, giving NaN.
		/// </summary>
		public double std(int opt)
		{
			var val = 0.0;
			if (_data.Length != 0)
			{
				var mean = this.mean();
				double sum = 0.0;
				for (int n = 0; n < _data.Length; n++)
				{
					var diff = _data[n] - mean;
					sum += diff * diff;
				}
				sum /= _data.Length - 1 + opt;
				val = Math.Sqrt(sum);
			}

			return val;
		}
		/// <summary>
		/// An empty vector returns 0 instead of throwing; min() does the same.
		/// </summary>
		public double max()
		{
			var val = 0.0;
			if (_data.Length != 0)
			{
				val = _data[0];
				for (int n = 0; n < _data.Length; n++)
					if (val < _data[n])
						val = _data[n];
			}


			return val;
		}
		public static Vector max(Vector a, Vector b)
		{
			if (a.size != b.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(a.size);
			for (int n = 1; n <= a.size; n++)
				vector[n] = a[n] > b[n] ? a[n] : b[n];
			return vector;
		}
		public static Vector min(Vector a, Vector b)
		{
			if (a.size != b.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(a.size);
			for (int n = 1; n <= a.size; n++)
				vector[n] = a[n] < b[n] ? a[n] : b[n];
			return vector;
		}
		/// <summary>
		/// Math.Round by default rounds halves to the even neighbour: 2.5 becomes 2 and 3.5 becomes
		/// 4.
		/// </summary>
		public Vector round()
		{
			var vector = new Vector(size);
			for (int n = 1; n <= size; n++)
				vector[n] = Math.Round(this[n]);
			return vector;
		}
		public double min()
		{
			var val = 0.0;
			if (_data.Length != 0)
			{
				val = _data[0];
				for (int n = 0; n < _data.Length; n++)
					if (val > _data[n])
						val = _data[n];
			}
			return val;
		}
		/// <summary>
		/// True when no element is exactly 0.0, with no tolerance. An empty vector is true, and NaN
		/// counts as true.
		/// </summary>
		public bool allTrue
		{
			get
			{
				int n = 0;
				for (; n < _data.Length; n++)
				{
					if (_data[n] == 0.0)
						break;
				}
				return n == _data.Length;
			}
		}
		#endregion
		#region dot cross functions
		public static double dot(Vector v1, Vector v2)
		{
			if (v1.size != v2.size)
				throw new Exception("Vectors are not the same size");
			double val = 0.0;
			for (int i = 1; i <= v1.size; i++)
				val += v1[i] * v2[i];
			return val;
		}
		public double dot(Vector v)
		{
			if (size != v.size)
				throw new Exception("Vectors are not the same size");
			double val = 0.0;
			for (int i = 1; i <= size; i++)
				val += this[i] * v[i];
			return val;
		}
		#endregion
		/// <summary>
		/// Works on a copy, so this vector is unchanged. Each element gets its own draw, and
		/// because NextDouble stays below 1, the offset stays below +delta.
		/// </summary>
		public Vector jitter(double delta)
		{
			var band = delta * 2;
			var v = new Vector(this);
			// JIT from -delta to +delta
			// (_max - _min) * random + _min 
			for (int r = 1; r <= v.size; r++)
			{
				var jitter = SecureRandomGenerator.NextDouble() * band - delta;
				v[r] += jitter;
			}
			return v;
		}
		#endregion
		#region Math operators
		public static Vector operator +(Vector v1, Vector v2)
		{
			if (v1.size != v2.size)
				throw new Exception("Vectors are not the same size");

			var vector = new Vector(v1.size);
			for (int n = 1; n <= v1.size; n++)
				vector[n] = v1[n] + v2[n];

			return vector;
		}
		/// <summary>
		/// Builds an element-wise OR mask with a fixed 1e-05 threshold: the result is 0.0 only
		/// where both magnitudes are below it. &amp; gives 1.0 only where both exceed it, so a
		/// value of exactly 1e-05 counts as nonzero for | but not for &amp;.
		/// </summary>
		public static Vector operator |(Vector v1, Vector v2)
		{
			if (v1.size != v2.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(v1.size);
			for (int n = 1; n <= v1.size; n++)
			{
				var value = 1.0;
				if (Math.Abs(v1[n]) < 1e-05 && Math.Abs(v2[n]) < 1e-05)
					value = 0.0;

				vector[n] = value;
			}
			return vector;
		}
		public static Vector operator &(Vector v1, Vector v2)
		{
			if (v1.size != v2.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(v1.size);
			for (int n = 1; n <= v1.size; n++)
			{
				var value = 0.0;
				if (Math.Abs(v1[n]) > 1e-05 && Math.Abs(v2[n]) > 1e-05)
					value = 1.0;

				vector[n] = value;
			}
			return vector;
		}
		public static Vector operator +(double scalar, Vector vector)
		{
			var sum = new Vector(vector.size);
			for (int n = 1; n <= vector.size; n++)
				sum[n] = scalar + vector[n];
			return sum;
		}
		public static Vector operator +(Vector vector, double scalar)
		{
			return scalar + vector;
		}

		public static Vector operator -(Vector v1, Vector v2)
		{
			if (v1.size != v2.size)
				throw new Exception("Vectors are not the same size");

			var vector = new Vector(v1.size);
			for (int n = 1; n <= v1.size; n++)
				vector[n] = v1[n] - v2[n];

			return vector;
		}
		public static Vector operator -(double scalar, Vector vector)
		{
			var sum = new Vector(vector.size);
			for (int n = 1; n <= vector.size; n++)
				sum[n] = scalar - vector[n];
			return sum;
		}
		public static Vector operator -(Vector vector)
		{
			var sum = new Vector(vector.size);
			for (int n = 1; n <= vector.size; n++)
				sum[n] = -vector[n];
			return sum;
		}
		public static Vector operator -(Vector vector, double scalar)
		{
			var sum = new Vector(vector.size);
			for (int n = 1; n <= vector.size; n++)
				sum[n] = vector[n] - scalar;
			return sum;
		}
		public Vector pointMult(Vector v2)
		{
			if (size != v2.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(size);
			for (int i = 1; i <= size; i++)
				vector[i] = this[i] * v2[i];
			return vector;
		}
		public static Vector operator *(Vector v1, Vector v2)
		{
			return v1.pointMult(v2);
		}
		public static Vector operator *(Vector vector, double scalar)
		{
			return scalar * vector;
		}
		public static Vector operator *(double scalar, Vector vector)
		{
			var product = new Vector(vector.size);
			for (int n = 1; n <= vector.size; n++)
				product[n] = vector[n] * scalar;
			return product;
		}
		public static Vector operator /(Vector v1, Vector v2)
		{
			return v1.pointDiv(v2);
		}
		/// <summary>
		/// A zero denominator yields positive infinity whatever the numerator, so -3 / 0 and 0 / 0
		/// both give +Infinity.
		/// </summary>
		public Vector pointDiv(Vector v2)
		{
			if (size != v2.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(size);
			for (int i = 1; i <= size; i++)
			{
				var denominator = v2[i];
				vector[i] = denominator != 0 ? this[i] / denominator : Double.PositiveInfinity;
			}
			return vector;
		}

		/// <summary>
		/// A zero or infinite scalar fills the result with positive infinity. Otherwise infinite or
		/// NaN elements give 0, and a zero element follows IEEE division, so 6 / [2, 0, Inf] gives
		/// [3, +Inf, 0].
		/// </summary>
		public static Vector operator /(double scalar, Vector vector)
		{
			Vector product = null;
			if (scalar == 0)
				product = new Vector(vector.size, double.PositiveInfinity);
			else if (double.IsInfinity(scalar))
				product = new Vector(vector.size, double.PositiveInfinity);
			else
			{
				product = new Vector(vector.size);
				for (int n = 1; n <= vector.size; n++)
				{
					var val = 0.0;
					var denominator = vector[n];
					if (!double.IsInfinity(denominator) && !double.IsNaN(denominator))
						val = scalar / vector[n];
					product[n] = val;
				}
			}
			return product;
		}

		/// <summary>
		/// Has the same special cases as scalar / vector: dividing by zero or infinity gives all
		/// +Infinity, and infinite or NaN elements become 0, so [4, Inf, NaN] / 2 gives [2, 0, 0].
		/// </summary>
		public static Vector operator /(Vector vector, double scalar)
		{
			Vector product = null;
			if (scalar == 0)
				product = new Vector(vector.size, double.PositiveInfinity);
			else if (double.IsInfinity(scalar))
				product = new Vector(vector.size, double.PositiveInfinity);
			else
			{
				product = new Vector(vector.size);
				for (int n = 1; n <= vector.size; n++)
				{
					var val = 0.0;
					var denominator = vector[n];
					if (!double.IsInfinity(denominator) && !double.IsNaN(denominator))
						val = vector[n] / scalar;
					product[n] = val;
				}
			}

			return product;
		}

		/// <summary>
		/// ^ keeps C#'s XOR precedence, which is lower than arithmetic, relational, equality and
		/// &amp; operators. So 2 ^ v + 1 means 2 ^ (v + 1); use parentheses when mixing.
		/// </summary>
		public static Vector operator ^(double scalar, Vector vector)
		{
			var product = new Vector(vector.size);
			for (int n = 1; n <= vector.size; n++)
				product[n] = Math.Pow(scalar, vector[n]);
			return product;
		}
		public static Vector operator ^(Vector vector, double scalar)
		{
			var product = new Vector(vector.size);
			for (int n = 1; n <= vector.size; n++)
				product[n] = Math.Pow(vector[n], scalar);
			return product;
		}
		/// <summary>
		/// Returns a 1.0/0.0 mask instead of a bool, so the result can feed allTrue or sum.
		/// </summary>
		public static Vector operator >(Vector v1, Vector v2)
		{
			if (v1.size != v2.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(v1.size);
			for (int n = 1; n <= v1.size; n++)
				vector[n] = v1[n] > v2[n] ? 1.0 : 0.0;
			return vector;
		}
		public static Vector operator <(Vector v1, Vector v2)
		{
			if (v1.size != v2.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(v1.size);
			for (int n = 1; n <= v1.size; n++)
				vector[n] = v1[n] < v2[n] ? 1.0 : 0.0;
			return vector;
		}
		/// <summary>
		/// The scalar forms exist only with the vector on the left.
		/// </summary>
		public static Vector operator <(Vector vect, double scalar)
		{
			var vector = new Vector(vect.size);
			for (int n = 1; n <= vect.size; n++)
				vector[n] = vect[n] < scalar ? 1.0 : 0.0;
			return vector;
		}
		public static Vector operator >(Vector vect, double scalar)
		{
			var vector = new Vector(vect.size);
			for (int n = 1; n <= vect.size; n++)
				vector[n] = vect[n] > scalar ? 1.0 : 0.0;
			return vector;
		}
		public static Vector pointPow(Vector v1, Vector v2)
		{
			if (v1.size != v2.size)
				throw new Exception("Vectors are not the same size");
			var vector = new Vector(v1.size);
			for (int n = 1; n <= v1.size; n++)
				vector[n] = Math.Pow(v1[n], v2[n]);
			return vector;
		}
		#endregion
		#region conversion funcs
		public double[] ToArray()
		{
			var array = new double[_data.Length];
			for (int n = 0; n < _data.Length; n++)
				array[n] = _data[n];
			return array;
		}
		/// <summary>
		/// Narrowing to float rounds each value, and magnitudes beyond float's range become
		/// infinity.
		/// </summary>
		public float[] ToFloatArray()
		{
			var array = new float[_data.Length];
			for (int n = 0; n < _data.Length; n++)
				array[n] = (float)_data[n];
			return array;
		}
		/// <summary>
		/// Output looks like "|2| {1.000000, Inf}" followed by a line break; both infinities print
		/// as Inf, without a sign.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder($"|{size}| {{");
			for (int n = 0; n < _data.Length; n++)
			{
				if (n > 0)
					builder.Append(", ");

				if (double.IsInfinity(_data[n]))
					builder.Append("Inf");
				else
					builder.Append(_data[n].ToString("F6"));

			}
			builder.AppendLine("}");
			return builder.ToString();
		}
		#endregion
		#region Equality funcs
		/// <summary>
		/// Two null references are equal and one null is unequal. The casts to object keep these
		/// checks from calling this operator again.
		/// </summary>
		public static bool operator ==(Vector objA, Vector objB)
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

		public static bool operator !=(Vector objA, Vector objB)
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
		/// Elements match when they differ by at most DoubleExtensions.epsilon, so a difference
		/// equal to it still counts as equal, unlike in Matrix3D.Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			Vector other = obj as Vector;

			if (other == null)
			{
				return false;
			}

			if (this.size != other.size)
				return false;
			var result = true;
			for (int n = 0; n < size; n++)
				if (Math.Abs(_data[n] - other._data[n]) > DoubleExtensions.epsilon)
				{
					result = false;
					break;
				}
			return result;
		}

		public override int GetHashCode()
		{
			// Only the size, as Equals lets the elements differ by up to 0.001.
			return size;
		}
		#endregion
	}
}

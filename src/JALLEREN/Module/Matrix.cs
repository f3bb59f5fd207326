/*
 * Wraps a 2-D double array as a Matrix. Product, difference, transpose and inverse are handed to
 * MathMethor, which writes a new array that is then wrapped. Scalar scaling is done here, on a
 * copy of the array.
 */
namespace JALLEREN.Module
{
    /// <summary>矩阵（运算交给 MathMethor）</summary>
    public class Matrix
    {
        /// <summary>
        /// The constructor keeps the caller's array rather than copying it, so writes through the
        /// indexer and writes to that array affect each other.
        /// </summary>
        internal readonly double[,] data;

        public Matrix(double[,] data)
        {
            this.data = data;
        }

        public double this[int i, int j]
        {
            get { return data[i, j]; }
            set { data[i, j] = value; }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            MathMethor.MatrixMulti(a.data, b.data, out double[,] c);
            return new Matrix(c);
        }

        public static Matrix operator *(double k, Matrix a)
        {
            // Clone copies the array first, so scaling leaves operand a unchanged.
            double[,] c = (double[,])a.data.Clone();
            for (int i = 0; i < c.GetLength(0); i++)
                for (int j = 0; j < c.GetLength(1); j++)
                    c[i, j] *= k;
            return new Matrix(c);
        }

        public static Matrix operator -(Matrix a, Matrix b)
        {
            MathMethor.MatrixMimus(a.data, b.data, out double[,] c);
            return new Matrix(c);
        }
    }

    public static class Matrix_Method
    {
        /// <summary>转置</summary>
        public static Matrix T(Matrix m)
        {
            return new Matrix(MathMethor.Transposition(m.data));
        }

        /// <summary>求逆</summary>
        public static Matrix Inv(Matrix m)
        {
            MathMethor.MatrixInv(m.data, out double[,] inv);
            return new Matrix(inv);
        }
    }
}

/*
 * Static dense-matrix helpers on double[,] arrays for the least-squares step, plus straight-line
 * evaluation and outlier trimming. Most shape mismatches and singular inputs are reported not by
 * throwing but by zeros or a 1×1 array, so callers must check sizes. MatrixInv builds on
 * MatrixSquareInv, an adjugate inverse made from MatrixDeterminant and MatrixMimor minors;
 * MatrixMidivide solves column by column through MatrixRCtran's elimination.
 */
using System;

namespace JALLEREN.Module
{
    public class MathMethor
    {
        /*线性回归*/
        public static void Polyval(double[,] x, double[] p, out double[] y)
        {
            // Evaluates p[0]·x + p[1] on x's single column, e.g. p = {2, 1} and x = 3 give 7; any
            // other shape leaves y as m zeros.
            int m = x.GetLength(0);
            int n = x.GetLength(1);
            y = new double[m];
            if (n != (p.Length - 1))
                return;
            if (p.Length == 2)
            {
                for (int i = 0; i < m; i++)
                {
                    y[i] = x[i, 0] * p[0] + p[1];
                }
            }
        }
        /*线性回归*/
        public static void Polyval(double[] x, double[,] p, out double[] y)
        {
            int m = x.GetLength(0);
            y = new double[m];
            // p.Length counts every element; p is read as a 2×1 column of slope and intercept, and
            // any other length leaves y zero.
            if (p.Length > 2)
                return;
            if (p.Length == 2)
            {
                for (int i = 0; i < m; i++)
                {
                    y[i] = x[i] * p[0, 0] + p[1, 0];
                }
            }

        }

        //拆线，拆出偏差大的点，偏差较大为经验值
        public static void PolyCut(double[] x, double[] y, double[] y1, out double[] X, out double[] Y)
        {
            double[] error = new double[y1.Length];
            for (int i = 0; i < y1.Length; i++)
            {
                error[i] = Math.Abs(y[i] - y1[i]);
            }
            double meanError;
            GetMean(error, out meanError);
            int[] index = new int[y1.Length];
            int count = 0;
            for (int i = 0; i < y1.Length; i++)
            {
                // x and y need at least y1.Length entries, and kept points stay in order.
                // Residuals 0.01, 0.01 and 0.1 have mean 0.04 and cutoff 0.072, so only the third
                // is dropped; residuals under 0.005 are always kept.
                if (error[i] < 0.005 || error[i] < meanError * 1.8)
                {
                    index[count] = i;
                    count++;
                }
            }
            X = new double[count];
            Y = new double[count];
            for (int i = 0; i < count; i++)
            {
                X[i] = x[index[i]];
                Y[i] = y[index[i]];
            }
        }

        //求矩阵的平均数
        public static void GetMean(double[] x, out double result)
        {
            result = 0.0f;
            for (int i = 0; i < x.Length; i++)
            {
                result = result + x[i];
            }
            // An empty x gives 0/0, a NaN mean.
            result = result / x.Length;
        }
        //求矩阵的平均数
        public static void GetMean(double[,] x, out double[] result)
        {
            int m = x.GetLength(0);
            int n = x.GetLength(1);
            result = new double[n];
            // One mean per column: the column sum divided by the row count m.
            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < m; i++)
                {
                    result[j] = result[j] + x[i, j];
                }
                result[j] /= m;
            }
        }
        //矩阵转置
        public static double[,] Transposition(double[,] A)
        {
            int m, n;
            m = A.GetLength(0);
            n = A.GetLength(1);
            double[,] B = new double[n, m];
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    B[j, i] = A[i, j];
                }
            }
            return B;
        }

        /*方阵乘法*/
        public static void MatrixMulti(double[,] A, double[,] B, out double[,] C)
        {
            int Am = A.GetLength(0), An = A.GetLength(1);
            int Bm = B.GetLength(0), Bn = B.GetLength(1);
            // Any conforming rectangular shapes work; if A's column count differs from B's row
            // count, C is a 1×1 zero.
            if (An != Bm)
            {
                C = new double[1, 1];
                return;
            }
            C = new double[Am, Bn];
            for (int i = 0; i < Am; i++)
            {
                for (int j = 0; j < Bn; j++)
                {
                    for (int k = 0; k < An; k++)
                    {
                        C[i, j] = C[i, j] + A[i, k] * B[k, j];
                    }
                }
            }
        }
        /*方阵加法*/
        public static void MatrixPlus(double[,] A, double[,] B, out double[,] C)
        {
            int Am = A.GetLength(0), An = A.GetLength(1);
            int Bm = B.GetLength(0), Bn = B.GetLength(1);
            // Shapes must match, otherwise C is a 1×1 zero; MatrixMimus below does the same.
            if (Bm != Am || Bn != An)
            {
                C = new double[1, 1];
                return;
            }
            C = new double[Am, An];
            for (int i = 0; i < Am; i++)
            {
                for (int j = 0; j < An; j++)
                {
                    C[i, j] = A[i, j] + B[i, j];
                }
            }
        }

        /*方阵减法*/
        public static void MatrixMimus(double[,] A, double[,] B, out double[,] C)
        {
            int Am = A.GetLength(0), An = A.GetLength(1);
            int Bm = B.GetLength(0), Bn = B.GetLength(1);
            if (Bm != Am || Bn != An)
            {
                C = new double[1, 1];
                return;
            }
            C = new double[Am, An];
            for (int i = 0; i < Am; i++)
            {
                for (int j = 0; j < An; j++)
                {
                    C[i, j] = A[i, j] - B[i, j];
                }
            }
        }

        /*方阵行列式*/
        public static void MatrixDeterminant(double[,] A, out double result)
        {
            // The clone lets elimination overwrite entries without changing the caller's matrix;
            // only GetLength(0) is read, so A is taken as square.
            A = (double[,])A.Clone();
            int number;
            number = A.GetLength(0);
            int i, j, k, l;
            result = 0.0f;
            double m;
            if (number == 1)
            {
                result = A[0, 0];
                return;
            }
            for (k = 0; k < number - 1; k++)
            {
                // A zero pivot is repaired by adding a lower row with a nonzero entry in this
                // column; unlike a swap, this keeps the sign. For [[0,1],[1,1]], row 0 becomes
                // [1,2], elimination leaves -1 below it, and 1·(-1) = -1 is the determinant.
                if (A[k, k] == 0.0f)
                {
                    for (l = k + 1; l < number; l++)
                    {
                        if (A[l, k] != 0.0f)
                        {
                            for (i = k; i < number; i++)
                            {
                                A[k, i] = A[k, i] + A[l, i];
                            }
                            break;
                        }
                    }
                }

                // With no such row, the column is zero from here down and result stays 0.
                if (A[k, k] == 0.0f)
                    return;

                for (i = k + 1; i < number; i++)      //第i行
                {
                    m = A[i, k] / A[k, k];
                    for (j = k; j < number; j++)    //第k+1列。。。第m列，每个数减去这个数所在列的第一个数乘以这个第一行除以这行第一个数的倍数     
                    {
                        A[i, j] = A[i, j] - A[k, j] * m;
                    }
                }
            }
            // After elimination the matrix is upper triangular, so the determinant is the product
            // of its diagonal.
            result = 1;
            for (i = 0; i < number; i++)
            {
                result = result * A[i, i];
            }
        }

        /*方阵余子式*/
        public static void MatrixMimor(double[,] A, int m, int n, out double result)
        {
            int length;
            length = A.GetLength(0);
            result = 0.0f;
            // A 1×1 matrix has no minor and gives 0, as do indices beyond the size.
            if (m > length || n > length || length == 1)
                return;
            double[,] B = new double[length - 1, length - 1];

            for (int i = 0; i < length; i++)
            {
                if (i == m)
                    continue;
                for (int j = 0; j < length; j++)
                {
                    if (j == n)
                        continue;
                    // Indices past the deleted row and column shift down by one, so B stays
                    // packed.
                    int P = i;
                    int Q = j;
                    if (i > m)
                        P--;
                    if (j > n)
                        Q--;
                    B[P, Q] = A[i, j];
                }
            }
            MatrixDeterminant(B, out result);
        }
        /*方阵右除*/
        public static void MatrixMidivide(double[,] A, double[,] B, out double[,] M)
        {
            int Am = A.GetLength(0), An = A.GetLength(1);
            int Bm = B.GetLength(0), Bn = B.GetLength(1);
            // Solves A·M = B one column of B at a time; M stays all zeros when A and B have
            // different row counts.
            M = new double[An, Bn];
            if (Am != Bm)
                return;
            for (int i = 0; i < Bn; i++)
            {
                double[] x = new double[Am];
                for (int j = 0; j < Am; j++)
                {
                    x[j] = B[j, i];
                }
                double[] C;
                MatrixRCtran(A, x, out C);

                for (int j = 0; j < An; j++)
                {
                    M[j, i] = C[j];
                }
            }
        }
        /*矩阵的逆*/
        public static void MatrixInv(double[,] A, out double[,] B)
        {
            int m = A.GetLength(0), n = A.GetLength(1);
            // Square input gets the adjugate inverse. A taller matrix gets (AᵀA)⁻¹Aᵀ, whose
            // product with a vector is the least-squares solution; a wider one gets Aᵀ(AAᵀ)⁻¹.
            if (m == n)
            {
                MatrixSquareInv(A, out B);
            }
            else
            {
                double[,] At;
                At = Transposition(A);
                if (m > n)
                {
                    double[,] C;
                    MatrixMulti(At, A, out C);
                    double[,] D;
                    MatrixSquareInv(C, out D);
                    // MatrixSquareInv returns a 1×1 array for a singular matrix, so a length
                    // different from C's signals failure and a 1×1 zero is passed on.
                    if (C.Length != D.Length)
                    {
                        B = new double[1, 1];
                        B[0, 0] = 0.0f;
                        return;
                    }
                    MatrixMulti(D, At, out B);
                }
                else
                {
                    double[,] C;
                    MatrixMulti(A, At, out C);
                    double[,] D;
                    MatrixSquareInv(C, out D);
                    if (C.Length != D.Length)
                    {
                        B = new double[1, 1];
                        B[0, 0] = 0.0f;
                        return;
                    }
                    MatrixMulti(At, D, out B);
                }
            }

        }

        public static void MatrixSquareInv(double[,] A, out double[,] B)
        {
            int n = A.GetLength(0);
            // This 1×1 zero is what callers receive when the determinant is exactly 0.
            B = new double[1, 1];
            B[0, 0] = 0.0f;
            if (n == 1)
            {
                B[0, 0] = 1.0f / A[0, 0];
                return;
            }
            double det;
            MatrixDeterminant(A, out det);
            if (det == 0.0f)
                return;
            B = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    double m;
                    MatrixMimor(A, i, j, out m);
                    int N = 1;
                    if ((i + j) % 2 == 1)
                        N = -N;
                    // Cofactor (i, j) goes to B[j, i], giving the adjugate divided by det: for
                    // [[a,b],[c,d]], B[0,0] = d/det and B[1,0] = -c/det. Each entry costs a full
                    // determinant, so the work grows about as n⁵.
                    B[j, i] = N * m / det;
                }
            }
        }
        /// <summary>
        /// A为矩阵
        /// B为矩阵
        /// 返回矩阵x，使得A * X = B;
        /// </summary>
        public static void MatrixRCtran(double[,] A, double[] B, out double[] X)
        {
            int m = A.GetLength(0), n = A.GetLength(1);
            X = new double[n];
            // Fewer equations than unknowns return X as zeros; A0 = [A | B] is a copy, leaving A
            // and B unchanged.
            if (m < n)
                return;
            double[,] A0;
            A0 = new double[m, n + 1];
            int temp, times = 0;
            // index maps elimination order to rows of A0, so an exchange swaps index entries
            // rather than moving rows.
            int[] index = new int[m];
            int i = 0;
            for (i = 0; i < m; i++)
            {
                index[i] = i;
                for (int j = 0; j < n; j++)
                {
                    A0[i, j] = A[i, j];
                }
                A0[i, n] = B[i];
            }
            for (i = 0; i < n; i++)
            {
                // For column i, the first row in index order from position times with a nonzero
                // entry becomes the pivot and moves to position times; a column with no such row
                // is skipped.
                for (int j = times; j < m; j++)
                {
                    if (A0[index[j], i] != 0.0f)
                    {
                        temp = index[times];
                        index[times] = index[j];
                        index[j] = temp;
                        // Every other row, above and below, has a multiple of the pivot row
                        // subtracted, and the pivot row is divided by its pivot, in Gauss-Jordan
                        // style.
                        for (int k = 0; k < m; k++)
                        {
                            double factor = A0[k, i],
                                pivot = A0[index[times], i];
                            if (factor == 0.0f)
                                continue;
                            for (int l = times; l < n + 1; l++)
                            {
                                if (k == index[times])
                                {
                                    A0[k, l] = A0[k, l] / pivot;
                                    continue;
                                }
                                A0[k, l] = A0[k, l] - factor / pivot * A0[index[times], l];

                            }
                        }
                        times++;
                        break;
                    }
                }
            }
            // Each column that got a pivot takes the right-hand value of its pivot row; columns
            // without one keep X = 0, and rows past the last pivot are never read.
            for (i = 0, times = 0; i < n; i++)
            {
                if (times < m && A0[index[times], i] != 0.0f)
                    X[i] = A0[index[times++], n];
            }
        }
    }
}

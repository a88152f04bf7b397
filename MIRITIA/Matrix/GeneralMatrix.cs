using System;

namespace MIRITIA.Matrix
{
    /// <summary>
    /// Dense real matrix for the least-squares adjustments. Operations return new matrices.
    /// </summary>
    public class GeneralMatrix : IDisposable
    {
        private double[,] m_A;

        public GeneralMatrix(int iRows, int iCols)
        {
            m_A = new double[iRows, iCols];
        }

        public GeneralMatrix(int iRows, int iCols, double dValue) : this(iRows, iCols)
        {
            for (int i = 0; i < iRows; i++)
                for (int j = 0; j < iCols; j++)
                    m_A[i, j] = dValue;
        }

        public int RowDimension
        {
            get { return m_A.GetLength(0); }
        }

        private int ColumnDimension
        {
            get { return m_A.GetLength(1); }
        }

        public double GetElement(int i, int j)
        {
            return m_A[i, j];
        }

        public void SetElement(int i, int j, double dValue)
        {
            m_A[i, j] = dValue;
        }

        public GeneralMatrix Transpose()
        {
            GeneralMatrix m = new GeneralMatrix(ColumnDimension, RowDimension);
            for (int i = 0; i < RowDimension; i++)
                for (int j = 0; j < ColumnDimension; j++)
                    m.m_A[j, i] = m_A[i, j];
            return m;
        }

        public GeneralMatrix Multiply(GeneralMatrix b)
        {
            if (b.RowDimension != ColumnDimension)
                throw new ArgumentException("Matrix inner dimensions must agree.");
            GeneralMatrix m = new GeneralMatrix(RowDimension, b.ColumnDimension);
            for (int i = 0; i < RowDimension; i++)
                for (int k = 0; k < ColumnDimension; k++)
                {
                    double d = m_A[i, k];
                    if (d != 0.0)
                        for (int j = 0; j < b.ColumnDimension; j++)
                            m.m_A[i, j] += d * b.m_A[k, j];
                }
            return m;
        }

        public GeneralMatrix Subtract(GeneralMatrix b)
        {
            if (b.RowDimension != RowDimension || b.ColumnDimension != ColumnDimension)
                throw new ArgumentException("Matrix dimensions must agree.");
            GeneralMatrix m = new GeneralMatrix(RowDimension, ColumnDimension);
            for (int i = 0; i < RowDimension; i++)
                for (int j = 0; j < ColumnDimension; j++)
                    m.m_A[i, j] = m_A[i, j] - b.m_A[i, j];
            return m;
        }

        /// <summary>
        /// Inverse by Gauss-Jordan elimination with partial pivoting; throws when the matrix is
        /// not square or is singular.
        /// </summary>
        public GeneralMatrix Inverse()
        {
            int n = RowDimension;
            if (n != ColumnDimension)
                throw new ArgumentException("Matrix must be square.");
            double[,] a = (double[,])m_A.Clone();
            GeneralMatrix inv = new GeneralMatrix(n, n);
            for (int i = 0; i < n; i++)
            {
                inv.m_A[i, i] = 1.0;
            }
            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
                        p = r;
                if (Math.Abs(a[p, c]) <= Math.Abs(m_A[c, c]) * 1e-13)
                    throw new InvalidOperationException("Matrix is singular.");
                for (int j = 0; j < n; j++)
                {
                    double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t;
                    t = inv.m_A[c, j]; inv.m_A[c, j] = inv.m_A[p, j]; inv.m_A[p, j] = t;
                }
                double d = a[c, c];
                for (int j = 0; j < n; j++)
                {
                    a[c, j] /= d;
                    inv.m_A[c, j] /= d;
                }
                for (int r = 0; r < n; r++)
                {
                    double f = a[r, c];
                    if (r == c || f == 0.0)
                        continue;
                    for (int j = 0; j < n; j++)
                    {
                        a[r, j] -= f * a[c, j];
                        inv.m_A[r, j] -= f * inv.m_A[c, j];
                    }
                }
            }
            return inv;
        }

        public void Dispose()
        {
            m_A = new double[0, 0];
        }
    }
}

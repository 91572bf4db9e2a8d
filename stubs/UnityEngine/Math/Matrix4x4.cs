// Stand-in for the Unity engine (UnityEngine): Matrix4x4, only the members the project calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        /// <summary>
        /// This [row, column] indexer is private in this stub, while Unity's is public; row * 4 +
        /// column picks the field, so [1, 2] is case 6, m12.
        /// </summary>
        float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return m00;
                    case 1: return m01;
                    case 2: return m02;
                    case 3: return m03;
                    case 4: return m10;
                    case 5: return m11;
                    case 6: return m12;
                    case 7: return m13;
                    case 8: return m20;
                    case 9: return m21;
                    case 10: return m22;
                    case 11: return m23;
                    case 12: return m30;
                    case 13: return m31;
                    case 14: return m32;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break;
                    case 1: m01 = value; break;
                    case 2: m02 = value; break;
                    case 3: m03 = value; break;
                    case 4: m10 = value; break;
                    case 5: m11 = value; break;
                    case 6: m12 = value; break;
                    case 7: m13 = value; break;
                    case 8: m20 = value; break;
                    case 9: m21 = value; break;
                    case 10: m22 = value; break;
                    case 11: m23 = value; break;
                    case 12: m30 = value; break;
                    case 13: m31 = value; break;
                    case 14: m32 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        // Translation * rotation * scale: the columns are the rotated, scaled axes and the position.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 r = q * new Vector3(s.x, 0f, 0f);
            Vector3 u = q * new Vector3(0f, s.y, 0f);
            Vector3 f = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = r.x; m.m01 = u.x; m.m02 = f.x; m.m03 = pos.x;
            m.m10 = r.y; m.m11 = u.y; m.m12 = f.y; m.m13 = pos.y;
            m.m20 = r.z; m.m21 = u.z; m.m22 = f.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        // Gauss-Jordan elimination with partial pivoting; a singular matrix gives all zeros, as in Unity.
        public Matrix4x4 inverse
        {
            get
            {
                Matrix4x4 a = this;
                Matrix4x4 inv = new Matrix4x4();
                inv.m00 = inv.m11 = inv.m22 = inv.m33 = 1f;
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++)
                    {
                        if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
                        {
                            p = r;
                        }
                    }
                    if (Math.Abs(a[p, c]) < 1E-12f)
                    {
                        return new Matrix4x4();
                    }
                    for (int k = 0; k < 4; k++)
                    {
                        float t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                        t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
                    }
                    float d = a[c, c];
                    for (int k = 0; k < 4; k++)
                    {
                        a[c, k] /= d;
                        inv[c, k] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        float f = a[r, c];
                        if (r == c || f == 0f)
                        {
                            continue;
                        }
                        for (int k = 0; k < 4; k++)
                        {
                            a[r, k] -= f * a[c, k];
                            inv[r, k] -= f * inv[c, k];
                        }
                    }
                }
                return inv;
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    m[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
                }
            }
            return m;
        }

        public override string ToString()
        {
            CultureInfo ic = CultureInfo.InvariantCulture;
            return string.Format(ic, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", m00, m01, m02, m03)
                + string.Format(ic, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", m10, m11, m12, m13)
                + string.Format(ic, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", m20, m21, m22, m23)
                + string.Format(ic, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", m30, m31, m32, m33);
        }
    }
}

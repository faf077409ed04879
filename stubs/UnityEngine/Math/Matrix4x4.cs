// Stand-in for UnityEngine's Matrix4x4 (Unity engine): column-major 4x4 matrix, OpenGL-style projection.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    [InlineArray(16)]
    struct Elements16 { float e; }

    public struct Matrix4x4 {
        Elements16 m; // element (row r, column c) at r + c * 4, as Unity indexes it
        public float this[int i] { get => m[i]; set => m[i] = value; }
        public float this[int r, int c] { get => m[r + c * 4]; set => m[r + c * 4] = value; }
        public static Matrix4x4 identity { get { var o = new Matrix4x4(); o[0] = o[5] = o[10] = o[15] = 1; return o; } }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
            var o = identity;
            Vector3[] cols = { q * Vector3.right * s.x, q * Vector3.up * s.y, q * Vector3.forward * s.z, pos };
            for (int c = 0; c < 4; c++) { o[0, c] = cols[c].x; o[1, c] = cols[c].y; o[2, c] = cols[c].z; }
            return o;
        }
        public static Matrix4x4 Perspective(float fov, float aspect, float near, float far) {
            var o = new Matrix4x4();
            float f = 1 / MathF.Tan(fov * Mathf.Deg2Rad / 2);
            o[0, 0] = f / aspect; o[1, 1] = f;
            o[2, 2] = -(far + near) / (far - near); o[2, 3] = -2 * far * near / (far - near);
            o[3, 2] = -1;
            return o;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
            var o = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    for (int k = 0; k < 4; k++) o[r, c] += a[r, k] * b[k, c];
            return o;
        }
        public static Vector4 operator *(Matrix4x4 a, Vector4 v) {
            float R(int r) => a[r, 0] * v.x + a[r, 1] * v.y + a[r, 2] * v.z + a[r, 3] * v.w;
            return new Vector4(R(0), R(1), R(2), R(3));
        }
        public Vector3 MultiplyPoint(Vector3 p) {
            Vector4 v = this * new Vector4(p.x, p.y, p.z, 1);
            return new Vector3(v.x / v.w, v.y / v.w, v.z / v.w);
        }

        // Gauss-Jordan with partial pivoting; a singular matrix gives all zeros, as in Unity.
        public Matrix4x4 inverse {
            get {
                var a = this; var o = identity;
                for (int c = 0; c < 4; c++) {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (MathF.Abs(a[r, c]) > MathF.Abs(a[p, c])) p = r;
                    if (MathF.Abs(a[p, c]) < 1e-12f) return new Matrix4x4();
                    for (int k = 0; k < 4; k++) {
                        (a[c, k], a[p, k]) = (a[p, k], a[c, k]);
                        (o[c, k], o[p, k]) = (o[p, k], o[c, k]);
                    }
                    float d = a[c, c];
                    for (int k = 0; k < 4; k++) { a[c, k] /= d; o[c, k] /= d; }
                    for (int r = 0; r < 4; r++) {
                        if (r == c) continue;
                        float f = a[r, c];
                        for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; o[r, k] -= f * o[c, k]; }
                    }
                }
                return o;
            }
        }
    }
}

// Stand-in for UnityEngine's Material, Shader, textures, Sprite and Mesh (Unity engine): data holders, nothing drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
    public sealed class Shader : Object {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Keeps colours, textures, floats and texture offsets per property name.
    public class Material : Object {
        Dictionary<string, object> props = new Dictionary<string, object>();
        internal Renderer owner;
        public Shader shader;
        public int renderQueue = -1;

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        protected override Object Clone() {
            var m = (Material)base.Clone();
            m.props = new Dictionary<string, object>(props);
            m.owner = null;
            return m;
        }

        T Get<T>(string n) => props.TryGetValue(n, out var v) && v is T t ? t : default;
        /// <summary>
        /// True only for a name already set on this material, unlike Unity, where the answer comes
        /// from the shader's properties whether or not they were set.
        /// </summary>
        public bool HasProperty(string name) => props.ContainsKey(name);
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST"] = value;
        public Vector2 GetTextureOffset(string name) => Get<Vector2>(name + "_ST");

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
    }

    public class Texture : Object {
        public int width, height;
    }

    public class Texture2D : Texture {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // Nothing is ever rendered, so there is nothing to read: the pixels stay transparent black.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // A valid PNG (8-bit RGBA) of the texture's size, all pixels transparent black.
        public byte[] EncodeToPNG() {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var hdr = new byte[13];
            WriteBigEndian(hdr, 0, width); WriteBigEndian(hdr, 4, height);
            hdr[8] = 8; hdr[9] = 6;
            Chunk(png, "IHDR", hdr);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true)) {
                var row = new byte[width * 4 + 1];
                for (int y = 0; y < height; y++) z.Write(row);
            }
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void WriteBigEndian(byte[] b, int at, int v) { for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i)); }
        static void Chunk(Stream s, string type, byte[] data) {
            var b = new byte[data.Length + 12];
            WriteBigEndian(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint c = 0xFFFFFFFF;
            for (int i = 4; i < b.Length - 4; i++) {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (0 - (c & 1)));
            }
            WriteBigEndian(b, b.Length - 4, (int)~c);
            s.Write(b);
        }
    }

    public class RenderTexture : Texture {
        public static RenderTexture active;
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public sealed class Sprite : Object { }

    public struct BoneWeight {
        public int boneIndex0;
    }

    // Arrays are copied in and out, as in Unity, so the mesh never changes them in place and its copies may share them.
    public sealed class Mesh : Object {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector2[] u = new Vector2[0];
        int[] t = new int[0];
        BoneWeight[] w = new BoneWeight[0];
        static T[] C<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => C(v); set => v = C(value); }
        public Vector3[] normals { get => C(n); set => n = C(value); }
        public Vector2[] uv { get => C(u); set => u = C(value); }
        /// <summary>
        /// Setting triangles leaves bounds as they were, unlike Unity, which recalculates the
        /// bounds on that assignment; here only RecalculateBounds does it.
        /// </summary>
        public int[] triangles { get => C(t); set => t = C(value); }
        public BoneWeight[] boneWeights { get => C(w); set => w = C(value); }
        public Bounds bounds { get; set; }

        internal void CopyFrom(Mesh s) {
            v = s.v; n = s.n; u = s.u; t = s.t; w = s.w; bounds = s.bounds;
        }
        public void Clear() { v = n = new Vector3[0]; u = new Vector2[0]; t = new int[0]; w = new BoneWeight[0]; bounds = default; }
        public void MarkDynamic() { }
        public void RecalculateNormals() {
            var r = new Vector3[v.Length];
            for (int i = 0; i + 2 < t.Length; i += 3) {
                var f = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
                r[t[i]] += f; r[t[i + 1]] += f; r[t[i + 2]] += f;
            }
            for (int i = 0; i < r.Length; i++) r[i] = r[i].normalized;
            n = r;
        }
        public void RecalculateBounds() => bounds = Around(v);
        // The axis-aligned box around some points.
        internal static Bounds Around(Vector3[] p) {
            if (p.Length == 0) return default;
            Vector3 a = p[0], b = p[0];
            foreach (var q in p) {
                a = new Vector3(Math.Min(a.x, q.x), Math.Min(a.y, q.y), Math.Min(a.z, q.z));
                b = new Vector3(Math.Max(b.x, q.x), Math.Max(b.y, q.y), Math.Max(b.z, q.z));
            }
            return new Bounds((a + b) / 2, b - a);
        }
    }
}

// Stand-in for UnityEngine's renderers and mesh filter (Unity engine): they keep their materials, meshes and points; nothing drawn.
using System;

namespace UnityEngine {
    public class Renderer : Component {
        Material[] mats = new Material[0];
        public bool enabled { get; set; } = true;

        public Material sharedMaterial {
            get => mats.Length > 0 ? mats[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }

        // As in Unity, reading material(s) swaps each shared material for a copy owned by this renderer, once.
        Material Own(int i) {
            var m = mats[i];
            if (m != null && m.owner != this) { m = Instantiate(m); m.owner = this; mats[i] = m; }
            return m;
        }
        public Material material { get => mats.Length > 0 ? Own(0) : null; set => sharedMaterial = value; }
        public Material[] materials {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        // World-space box around the mesh bounds.
        public Bounds bounds {
            get {
                var f = GetComponent<MeshFilter>();
                var m = this is SkinnedMeshRenderer s ? s.sharedMesh : f ? f.sharedMesh : null;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = m.bounds;
                Vector3 e = b.extents;
                var p = new Vector3[8];
                for (int i = 0; i < 8; i++)
                    p[i] = transform.TransformPoint(b.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                return Mesh.Around(p);
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        // No skinning: the baked mesh is the rest pose.
        public void BakeMesh(Mesh mesh) { if (sharedMesh != null) mesh.CopyFrom(sharedMesh); }
    }

    public class LineRenderer : Renderer {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public sealed class MeshFilter : Component {
        public Mesh sharedMesh;
    }

    public static class Gizmos {
        /// <summary>
        /// Empty bodies: Unity draws these shapes in the editor's scene view, while this stub
        /// records nothing.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GUI {
        public static Color color = Color.white;
        public static string lastLabel;
        /// <summary>
        /// Unity draws the label during OnGUI; here only the last text passed is kept, each call
        /// overwriting the one before, and color is never read.
        /// </summary>
        public static void Label(Rect position, string text) { lastLabel = text; }
    }
}

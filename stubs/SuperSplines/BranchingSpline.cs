// Stand-in for SuperSplines' BranchingSpline: splines joined where their nodes meet, travelled by distance.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BranchingSplineParameter {
    public Spline spline;     // null: the first spline of the BranchingSpline
    public float parameter;   // distance from the start of spline
    public int direction = 1; // +1 travels toward the spline's end, -1 toward its start
}

public class BranchingSplinePath {
    public Spline spline;
    public bool forward; // leaves the junction toward the spline's end
    internal float start;
}

public class BranchingSpline : MonoBehaviour {
    public delegate BranchingSplinePath BranchingController(BranchingSplineParameter currentParameter, List<BranchingSplinePath> possiblePaths);

    public List<Spline> splines = new List<Spline>();

    public Vector3 GetPosition(BranchingSplineParameter p) {
        if (!Init(p)) return transform.position;
        float l = p.spline.Length;
        return p.spline.GetPositionOnSpline(l > 0 ? p.parameter / l : 0);
    }

    // Past an end node the rest of the distance goes on along a spline meeting there; the controller
    // picks when there are several. With none the parameter stops at the end.
    public void Advance(BranchingSplineParameter p, float distance, BranchingController controller) {
        if (!Init(p)) return;
        float d = p.parameter + distance * p.direction;
        for (int guard = 0; guard < 100; guard++) {
            float l = p.spline.Length;
            if (d >= 0 && d <= l) break;
            var nodes = p.spline.SplineNodes;
            bool atEnd = d > l;
            int index = atEnd ? nodes.Length - 1 : 0;
            var paths = nodes.Length > 0 ? Paths(nodes[index].transform.position, p.spline, index) : new List<BranchingSplinePath>();
            if (paths.Count == 0) { d = atEnd ? l : 0; break; }
            var path = paths.Count == 1 || controller == null ? paths[0] : controller(p, paths);
            float excess = atEnd ? d - l : -d;
            p.direction *= (atEnd ? 1 : -1) * (path.forward ? 1 : -1);
            p.spline = path.spline;
            d = path.start + (path.forward ? excess : -excess);
        }
        p.parameter = d;
    }

    bool Init(BranchingSplineParameter p) {
        if (p.spline == null) p.spline = splines.Find(s => s != null);
        return p.spline != null;
    }

    List<BranchingSplinePath> Paths(Vector3 at, Spline from, int fromIndex) {
        var list = new List<BranchingSplinePath>();
        foreach (var s in splines) {
            if (s == null) continue;
            var ns = s.SplineNodes;
            for (int i = 0; i < ns.Length; i++) {
                if (s == from && i == fromIndex || (ns[i].transform.position - at).sqrMagnitude > 1e-6f) continue;
                float start = s.NodeDistance(i);
                if (i < ns.Length - 1) list.Add(new BranchingSplinePath { spline = s, forward = true, start = start });
                if (i > 0) list.Add(new BranchingSplinePath { spline = s, forward = false, start = start });
            }
        }
        return list;
    }
}

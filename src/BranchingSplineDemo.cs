/*
 * Moves this object along a branching spline with the arrow keys, up advancing and down retreating
 * by ten times the frame time. Whenever a move reaches a junction, the spline asks
 * JunctionController, which picks one of the offered paths at random.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("")]
public class BranchingSplineDemo : MonoBehaviour {
    public BranchingSpline bSpline;
    public BranchingSplineParameter bParam = new BranchingSplineParameter();

    void Update() {
        // advance the spline
        if (Input.GetKey(KeyCode.UpArrow))
            bSpline.Advance(bParam, Time.deltaTime * 10f, new BranchingSpline.BranchingController(JunctionController));
        // go back up the spline
        if (Input.GetKey(KeyCode.DownArrow))
            bSpline.Advance(bParam, -Time.deltaTime * 10f, new BranchingSpline.BranchingController(JunctionController));
        // update position
        this.transform.position = bSpline.GetPosition(bParam);
    }

    BranchingSplinePath JunctionController(BranchingSplineParameter currentParameter, List<BranchingSplinePath> possiblePaths) {
        // Integer Random.Range excludes its upper bound, so with three paths the index is 0, 1 or
        // 2.
        int targetChoice = UnityEngine.Random.Range(0, possiblePaths.Count);
        return possiblePaths[targetChoice];
    }
}

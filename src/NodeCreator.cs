/*
 * Steers this object with WASD at four units per second and edits a spline from the keyboard.
 * Space adds a node at the object's position and X removes the node at index 0. Each change raises
 * or lowers the mesh segment count by three.
 */
using UnityEngine;

[AddComponentMenu("")]
public class NodeCreator : MonoBehaviour {
     public Spline spline;
     public SplineMesh splineMesh;

     void Update() {
        Move();
        // add node
        if (Input.GetKeyDown(KeyCode.Space)) {
            GameObject g = spline.AddSplineNode();
            g.transform.position = this.transform.position;

            // The segment count moves in steps of three, matching the subtraction in the X branch.
            splineMesh.segmentCount += 3;
        }
        // remove node
        if (Input.GetKeyDown(KeyCode.X)) {
            SplineNode[] nodes = spline.SplineNodes;
            // With no nodes, the method returns before removing anything. Move has already run
            // this frame.
            if(nodes.Length < 1)return;
            // Index 0 is removed, so the spline is trimmed from its first node.
            SplineNode n = nodes[0];
            spline.RemoveSplineNode(n);

            splineMesh.segmentCount -= 3;
        }
    }

    void Move() 
    {
        if(Input.GetKey(KeyCode.W)) 
        {
            transform.position = transform.position + Vector3.forward * Time.deltaTime * 4;
        }

        if(Input.GetKey(KeyCode.S)) 
        {
            transform.position = transform.position + Vector3.back * Time.deltaTime * 4;
        }

        if(Input.GetKey(KeyCode.A)) 
        {
            transform.position = transform.position + Vector3.left * Time.deltaTime * 4;
        }

        if(Input.GetKey(KeyCode.D)) 
        {
            transform.position = transform.position + Vector3.right * Time.deltaTime * 4;
        }
    }
}

/*
 * Draws the waypoint loop in the editor. Each gizmo pass rebuilds the node list from this object's
 * descendants, in the same order AIDrive uses, then draws a line into each node and a small sphere
 * on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Path : MonoBehaviour
{
    public Color lineColor;


    private List<Transform> nodes = new List<Transform>();
    private void OnDrawGizmos()
    {
        Gizmos.color = lineColor;

        Transform[] pathTransform = GetComponentsInChildren<Transform>();
        nodes = new List<Transform>();

        for (int i = 0; i < pathTransform.Length; i++)
        {
            if (pathTransform[i] != transform)
            {
                nodes.Add(pathTransform[i]);
            }
        }
        for (int i = 0; i < nodes.Count; i++)
        {
            Vector3 currNode = nodes[i].position;
            Vector3 prevNode = Vector3.zero;
            // When there is more than one node, node 0 is joined to the last node, closing the
            // loop that AIDrive drives.
            if (i > 0)
            {
                prevNode = nodes[i - 1].position;
            }
            else if (i == 0 && nodes.Count > 1)
            {
                prevNode = nodes[nodes.Count - 1].position;
            }
            Gizmos.DrawLine(prevNode, currNode);
            Gizmos.DrawWireSphere(currNode, 0.5f);
        }
    }

}

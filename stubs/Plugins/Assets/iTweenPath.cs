// Stand-in for iTweenPath of the iTween Visual Path Editor asset (outside Unity): a MonoBehaviour naming a path and holding its
// nodes; only the members the game calls (MapController looks its paths up by pathName).
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    public string pathName = "";

    // The path's points; a new path has two nodes at the origin, as in the editor.
    public List<Vector3> nodes = new List<Vector3> { Vector3.zero, Vector3.zero };
}

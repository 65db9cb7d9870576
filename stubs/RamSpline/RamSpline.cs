// Stand-in for R.A.M.'s river spline component: holds the spline's control points in local space; builds no mesh.
using System.Collections.Generic;
using UnityEngine;

public class RamSpline : MonoBehaviour
{
    public List<Vector3> points = new List<Vector3>();
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy's watch points: for each search point, the points to look at from it.
/// </summary>
public class wp_type : Dictionary<Vector3, List<Vector3>>
{
}

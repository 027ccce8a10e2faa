using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the level's checkpoints in order. LevelState finds it at scene start and takes its list.
/// </summary>
public class Checkpoints : MonoBehaviour
{
	public List<Checkpoint> checkpoints;
}

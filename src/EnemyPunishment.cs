using UnityEngine;

/// <summary>
/// Marks the corpse left by a Shinen punishment; the player's ShadowSystemsController keeps the
/// last one spawned.
/// </summary>
public class EnemyPunishment : MonoBehaviour
{
}

/*
 * Adds no members; behaves exactly as its LightHazard base.
 */
using DG.Tweening;
using UnityEngine;

public class LightRuneExplosive : LightHazard
{
}

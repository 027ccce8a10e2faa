/*
 * Holds one slash model's mesh, tail and dissolve objects together.
 */
using UnityEngine;

public class SlashParticlesManager : MonoBehaviour {

    public GameObject LightSlashMesh;
    public GameObject ParticlesTail;
    public GameObject ParticlesDissolve;
    
}

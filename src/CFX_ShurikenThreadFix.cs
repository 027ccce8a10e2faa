/*
 * On each enable, turns off emission on every particle system here and in children, then
 * re-enables and restarts them one frame later.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
	ParticleSystem[] systems;

	void  OnEnable(){
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach(var sys in systems)	{
			sys.EnableEmission(false);
		}
		StartCoroutine("WaitFrame");
	}
	
	IEnumerator  WaitFrame (){
		yield return null;
		foreach(var sys in systems){
			sys.EnableEmission(true);
			sys.Play(true);
		}
	}
}

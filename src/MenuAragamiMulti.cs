/*
 * Manages one multiplayer menu character. It applies the first skin's textures and fades the model
 * in and out with a dissolve shader value. OnEnable gathers every material instance from the child
 * skinned and mesh renderers and sets _SliceAmount to 1. Start swaps textures by matching texture
 * names. DoDissolve and DoRessurret animate _SliceAmount over one second, and the isVisible flag
 * prevents a call from repeating the current state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuAragamiMulti : MonoBehaviour
{
	public bool								isVisible = false;
	
	public List<PlayerController.PlayerSkin>	skins;
	
	/// <summary>
	/// These lists are rebuilt on each OnEnable. originalMaterials holds copies that OnDestroy
	/// destroys.
	/// </summary>
	private List<Renderer>					renderers = new List<Renderer> ();
	private List<Material>					originalMaterials = new List<Material> ();
	private List<Material>					currentMaterials = new List<Material> ();
	private List<Material>					scarfMaterials = new List<Material> ();

	void OnEnable ()
	{
		PopulateMaterials ();
		SetShaderDissolve (1.0f);
	}
	
	void Start ()
	{
		// skins must contain at least one entry.
		PlayerController.PlayerSkin skinData = skins [0];

		foreach (Material mat in currentMaterials)
		{

			if (mat == null || mat.mainTexture == null)
			{
				continue;
			}

			// Names are checked in order. A texture name that contains both "body" and "head" gets
			// the body texture, and names that match none of the five keep their texture.
			if (mat.mainTexture.name.Contains ("body"))
			{
				mat.mainTexture = skinData.texBody; 
			}
			else if (mat.mainTexture.name.Contains ("details"))
			{
				mat.mainTexture = skinData.texDetails;
			}
			else if (mat.mainTexture.name.Contains ("head"))
			{
				mat.mainTexture = skinData.texHead;
			}
			else if (mat.mainTexture.name.Contains ("scarf"))
			{
				mat.mainTexture = skinData.texScarf;
			} 
			else if (mat.mainTexture.name.Contains ("scraps"))
			{
				mat.mainTexture = skinData.texCloth;
			}
		}
	}
	
	void OnDestroy ()
	{
		for (int i = 0; i < originalMaterials.Count; i++)
		{
			DestroyImmediate (originalMaterials [i]);
		}
		originalMaterials = null;
	}

	private void PopulateMaterials()
	{
		renderers.Clear ();
		originalMaterials.Clear ();
		currentMaterials.Clear ();
		scarfMaterials.Clear ();

		SkinnedMeshRenderer[] skinnedMeshRenderers =  transform.GetComponentsInChildren <SkinnedMeshRenderer> ();
		foreach (SkinnedMeshRenderer iter in skinnedMeshRenderers)
		{
			if (!renderers.Contains (iter))
			{
				renderers.Add (iter);
			}

			// Renderer.materials returns per-renderer instances, so the changes made here affect
			// only this character.
			foreach (Material mat in iter.materials)
			{
				if (!currentMaterials.Contains (mat))
				{
					currentMaterials.Add (mat);
				}
			}
		}

		MeshRenderer[] meshRenderers = transform.GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer iter in meshRenderers)
		{
			if (!renderers.Contains (iter))
			{
				renderers.Add (iter);
			}

			foreach (Material mat in iter.materials)
			{
				if (!currentMaterials.Contains (mat))
				{
					currentMaterials.Add (mat);
				}
			}
		}

		foreach (Material mat in currentMaterials)
		{
			// Each pass creates a new copy, so one copy is made for every material collected.
			Material clon = new Material (mat);
			if (!originalMaterials.Contains(clon))
			{
				originalMaterials.Add (clon);
			}
			if (mat.name.Contains ("scarf"))
			{
				if (!scarfMaterials.Contains (mat))
				{
					scarfMaterials.Add (mat);
				}
			}
		}
	}

	public void	SetShaderDissolve(float value)
	{
		for (int i = 0; i < currentMaterials.Count; i++)
		{
			currentMaterials[i].SetFloat ("_SliceAmount", value);
		}
	}

	public void	DoDissolve()
	{
		if (isVisible)
		{
			StartCoroutine(Dissolve());
			// isVisible flips as soon as the coroutine starts, not when it finishes.
			isVisible = false;
		}
	}

	public void	DoRessurret()
	{
		if (!isVisible)
		{
			StartCoroutine(Resurrect());
			isVisible = true;
		}
	}

	public IEnumerator	Dissolve()
	{
		float timer = 1.0f;
		// timer runs from 1 down to below 0, and the value set is 1 - timer. With 0.25 s frames
		// the values are 0.25, 0.5, 0.75, 1 and 1.25, and the last line then sets exactly 1.
		while (timer >= 0.0f)
		{
			timer -= Time.deltaTime;
			SetShaderDissolve (1.0f - (timer/1.0f));
			yield return null;
		}
		SetShaderDissolve (1.0f);

	}

	private IEnumerator	Resurrect()
	{
		float timer = 1.0f;
		while (timer >= 0.0f)
		{
			timer -= Time.deltaTime;
			// Mirrors Dissolve: the value falls from about 1 toward 0, and the final call sets
			// exactly 0.
			SetShaderDissolve (timer/1.0f);
			yield return null;
		}
		SetShaderDissolve (0.0f);
	}
}

/*
 * Holds the same saved state either as a ScriptableObject asset or as a MonoBehaviour component,
 * which adds a prefab string: a serialization string, a path, referenced Unity objects and extra
 * strings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RAIN.Metaform
{
	public class RAINMetaformScriptableObject : ScriptableObject
	{
	    [SerializeField]
	    public string serializationString;
	    
	    [SerializeField]
	    public string inflatePath;
	    
	    /// <summary>
	    /// Object is UnityEngine.Object here, since System is not imported.
	    /// </summary>
	    [SerializeField]
	    public List<Object> linkedObjects = new List<Object>();

	    [SerializeField]
	    public List<string> customData = new List<string>();
	}

	[System.Serializable]
	public class RAINMetaformComponent : MonoBehaviour
	{
	    [SerializeField]
	    public string serializationString;

	    [SerializeField]
	    public string prefab;

	    [SerializeField]
	    public string inflatePath;
	    
	    [SerializeField]
	    public List<Object> linkedObjects = new List<Object>();

	    [SerializeField]
	    public List<string> customData = new List<string>();
	}
}

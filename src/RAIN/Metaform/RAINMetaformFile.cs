/*
 * Unity asset that pairs a path string with serialized raw byte data.
 */
using UnityEngine;

namespace RAIN.Metaform
{
	public class RAINMetaformFile : ScriptableObject
	{	    
	    [SerializeField]
	    public string inflatePath;
	    
	    [SerializeField]
	    public MetaformByteArray data;
	}
}

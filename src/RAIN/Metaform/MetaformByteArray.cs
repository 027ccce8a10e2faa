/*
 * Wraps a raw byte array in a serializable class so Unity can store it as a field.
 */
using System;
using UnityEngine;

namespace RAIN.Metaform
{
	[Serializable]
	public class MetaformByteArray
	{
		public byte[] data;
	}
}

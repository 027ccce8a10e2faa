/*
 * A serializable class with no fields, whose constructor and Test method have empty bodies.
 */
using System;

namespace RAIN.Utility
{
	[Serializable]
	public class CompileTesterBoo
    {
		#region Constructors
		
		public CompileTesterBoo()
		{
		}
		
		#endregion
		
		#region Public Methods
		
		public void Test()
		{
				
		}
		
		#endregion
	}
}

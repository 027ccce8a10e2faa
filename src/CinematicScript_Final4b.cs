/*
 * Marks itself executed on the first call but queues no steps.
 */
using UnityEngine;

public class CinematicScript_Final4b : CinematicScript
{
	public override void Start()
	{
		base.Start();
	}

	public override void ExecuteScript()
	{
		if (!executed)
		{
			executed = true;
		}
	}
}

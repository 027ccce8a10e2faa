/// <summary>
/// Contract for receiving footstep material names, set separately for trigger and mesh sources.
/// </summary>
public interface IAudioFootstepReceiver
{
	void SetFootstepTriggerMaterial(string currentMaterial);

	void SetFootstepMeshMaterial(string currentMaterial);

	void DestroyThis();
}

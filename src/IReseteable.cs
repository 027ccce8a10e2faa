/*
 * Contract for resettable Unity objects exposing their GameObject, an integer ID, start, reset and
 * destroy.
 */
using UnityEngine;

public interface IReseteable
{
	void TriggerReset();

	void ReseteableTriggered();

	void DestroyThis();

	void TriggerStart();

	GameObject GetGameObject();

	void SetReseteableID(int id);

	int GetReseteableID();
}

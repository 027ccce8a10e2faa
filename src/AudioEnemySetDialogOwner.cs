/*
 * Forces a chosen voice number onto the enemy spawned by a sibling EnemyInstantiator. Start turns
 * the inspector choice into a number. Update waits until the instantiator reports started, then
 * writes that number once into the spawned enemy's audio manager.
 */
using UnityEngine;

public class AudioEnemySetDialogOwner : MonoBehaviour {
	public enum voiceNumber
	{
		none,
		voice1,
		voice2
	}

	int m_forceVoiceNumber;

	[HideInInspector]
	public GameObject m_enemyPrefab;
	public voiceNumber _voiceNumber;

	EnemyInstantiator m_enemyInstantiatior;
	EnemyDataScript m_enemyDatascript;
	AudioEnemyManager m_audioEnemyManager;

	bool m_hasStared;

	// Use this for initialization
	void Start () {
		m_enemyInstantiatior = GetComponent<EnemyInstantiator>();

		// With none selected, m_forceVoiceNumber stays 0, and that 0 is still written.
		switch(_voiceNumber)
		{
		case voiceNumber.voice1:
			m_forceVoiceNumber = 1;
			break;
		
		case voiceNumber.voice2:
			m_forceVoiceNumber = 2;
			break;
		}
	
	}
	
	// Update is called once per frame
	void Update () {
		//Setting in the instantiator prefab
		if(!m_hasStared)
		{
			if(m_enemyInstantiatior.started)
			{
				m_hasStared = true;

				// A prefab already assigned in the inspector skips the lookup, so no voice is
				// written.
				if(m_enemyPrefab == null)
				{
					m_enemyPrefab = m_enemyInstantiatior.AssignedEnemy;

					if(m_enemyPrefab != null)
					{
						m_enemyPrefab.GetComponent<AudioEnemyManager>().m_voiceNumber = m_forceVoiceNumber;
					}
				}				
			}
		}
	}
}

using UnityEngine;
using System.Collections;

public class PlayerShipCollider : MonoBehaviour
{

	private PlayerManager player;

	public void PlayerCollision(Vector3 position, DeathType deathType)
	{
		player.SetRespawnPoint(position);
		player.SetDeathAnimation(deathType);
	}


	// Called by VitaminC to gain reference to PlayerManager
	public PlayerManager GetPlayerRef()
	{
		return player;
	}

	private IEnumerator WaitForGameManager()
	{
		// Scene is running too fast, so we need to ensure that the GameManager is not null
		while( GameManager.sharedInstance == null )
		{
			yield return null;
		}

		while( GameManager.sharedInstance.player == null )
		{
			yield return null;
		}

		player = GameManager.sharedInstance.player;
	}


	private void Awake()
	{
		StartCoroutine(WaitForGameManager());
	}
}

using UnityEngine;
using System.Collections;

public class PlayerShield : MonoBehaviour
{

	private PlayerManager player;
	public SpriteRenderer shieldSprite;

	private float percentCharged = 1.0f;

	public void DisableShield()
	{
		shieldSprite.enabled = false;
		player.shieldInvulnerable = false;
	}

	public void ResetChargedValue()
	{
		// Stops any charging coroutine first, or it would keep raising the charge after the reset
		// to 0.
		StopAllCoroutines();

		// Must call disable shield first or else the player is left in 'invulnerable' state
		DisableShield();
		percentCharged = 0.0f;
		InGameUI.sharedInstance.SetShieldSliderValue(0.0f);
	}

	// Called by player ship collider, not to be used if the ship is disabled
	public void Collision()
	{
		// A hit drops the shield and starts charging from 0; restarting the coroutine discards any
		// progress.
		player.shieldInvulnerable = false;
		shieldSprite.enabled = false;

		StopAllCoroutines();
		StartCoroutine(ShieldCharging());
	}

	// Called from the PlayerManager Script (could be changed to tutorial complete) when a game is started
	public void StartShieldCharging()
	{
		StopAllCoroutines();
		StartCoroutine(ShieldCharging());
	}

	private void CheckPercentValue()
	{
		if( percentCharged > 1.0f )
		{
			percentCharged = 1.0f;
		}
		else if( percentCharged < 0.0f )
		{
			percentCharged = 0.0f;
		}
	}

	private IEnumerator ShieldCharging()
	{
		float timer = 0.0f;
		float maxTimer = 20.0f;

		// Charging time only advances while a game is running outside the tutorial, so 20 s counts
		// only live play. The shield switches on when the loop ends.
		while( timer <= maxTimer )
		{
			if( GameManager.sharedInstance.gameRunning && GameManager.sharedInstance.tutorialCompleted &&
			  !GameManager.sharedInstance.replayingTutorial )
			{
				timer += Time.deltaTime;
				percentCharged = timer / maxTimer;
				
				CheckPercentValue();

				InGameUI.sharedInstance.SetShieldSliderValue(percentCharged);
			}
			yield return null;
		}

		player.shieldInvulnerable = true;
		shieldSprite.enabled = true;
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

		// The player is assigned only after GameManager has one; calls made before then would hit
		// a null player.
		player = GameManager.sharedInstance.player;
		player.shieldInvulnerable = false;
	}

	private void Awake()
	{
		shieldSprite = GetComponent<SpriteRenderer>();

		shieldSprite.enabled = false;

		StartCoroutine(WaitForGameManager());
	}

}

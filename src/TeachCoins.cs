/*
 * Shows a coin hint when the player's ship enters this trigger: every child Coin is enabled and
 * the child canvas appears. Update then keeps the text fully visible for about 0.75 seconds, fades
 * it out over 0.5 seconds and hides the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeachCoins : MonoBehaviour
{
	private Canvas teachCoinsCanvas;
	private Text teachCoinsText;
	private Coin[] coins;

	private float timer;
	private bool fadeText = false;

	#region PUBLIC METHODS
	public void ResetTutorial()
	{
		
	}

	#endregion

	#region ON TRIGGER ENTER
	private void OnTriggerEnter(Collider obj)
	{
		PlayerShipCollider p = obj.gameObject.GetComponent<PlayerShipCollider>();

		// Only objects carrying a PlayerShipCollider count; anything else entering the trigger
		// changes nothing.
		if( p != null )
		{
			foreach( Coin c in coins )
			{
				c.EnableCoin();
			}
			teachCoinsCanvas.enabled = true;
		}
	}
	#endregion

	#region VOID METHODS
	private void Awake()
	{
		teachCoinsCanvas = GetComponentInChildren<Canvas>();
		teachCoinsCanvas.enabled = false;
		teachCoinsText = teachCoinsCanvas.gameObject.GetComponentInChildren<Text>();
		coins = GetComponentsInChildren<Coin>();
	}

	private void Update()
	{
		if( teachCoinsCanvas.enabled && !fadeText )
		{
			timer += Time.deltaTime;

			if( timer >= 0.75f )
			{
				// The timer becomes the fade countdown: at 0.5 alpha is 1.0, at 0.25 it is 0.5,
				// and at 0 the fade ends.
				timer = 0.5f;
				fadeText = true;
			}
		}
		else if( fadeText )
		{
			timer -= Time.deltaTime;

			Color tempColor = teachCoinsText.color;
			float alpha = timer / 0.50f;
			// Alpha is restored when the canvas is hidden, so the text shows if the canvas is shown
			// again.
			teachCoinsText.color = new Color(tempColor.r, tempColor.g, tempColor.b, alpha);

			if( timer <= 0.0f )
			{
				teachCoinsCanvas.enabled = false;
				fadeText = false;
				teachCoinsText.color = new Color(tempColor.r, tempColor.g, tempColor.b, 1.0f);
			}
		}
	}
	#endregion
}

/*
 * Places an arrow sprite 2.75 units from the player in the direction of a given angle and rotates
 * it to match. Update picks up the player from GameManager once one exists, and the arrow starts
 * hidden.
 */
using UnityEngine;

public class DashArrow : MonoBehaviour
{
	void Awake ()
    {
        mainArrow = this.GetComponent<SpriteRenderer>();
        DisableArrow();
	}

    PlayerManager player;

    SpriteRenderer mainArrow;

    /// <summary>
    /// The angle is in degrees with 0 along +x. For example, 90 puts the arrow 2.75 units above the
    /// player, rotated 90 degrees.
    /// </summary>
    public void updateArrowLocation(float angle)
    {
        //Convert angle to unit vector
        float tempX = player.transform.position.x;
        float tempY = player.transform.position.y;

        float vectY = Mathf.Sin(angle * Mathf.Deg2Rad);
        float vectX = Mathf.Cos(angle * Mathf.Deg2Rad);

        float magToDisp = 2.75f;

        tempX += vectX * magToDisp;
        tempY += vectY * magToDisp;

        mainArrow.transform.position = new Vector2(tempX, tempY);

        mainArrow.transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    public void EnableArrow()
    {
        mainArrow.enabled = true;
    }

    public void DisableArrow()
    {
        mainArrow.enabled = false;
    }

    void Update ()
    {
        if(player == null)
        {
            player = GameManager.sharedInstance.player;
        }
	}
}

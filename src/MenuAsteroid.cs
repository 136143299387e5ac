/*
 * Moves one decorative menu asteroid in a straight line at a fixed angle and tells its
 * MenuBackground once it leaves the screen. InitAsteroid sets the heading and a target 5 units
 * ahead. Update steps toward that target by movementSpeed per frame and picks a new target on
 * arrival, so the speed is per frame, not per second.
 */
using UnityEngine;

public class MenuAsteroid : MonoBehaviour {
	private float movementAngle;
	private float movementSpeed;
	private float distanceToMove = 5.0f;
	private Vector3 moveToPos = Vector3.zero;

	private MenuBackground parent;

	private bool moveObject;
	private bool offScreen = true;

	/// <summary>
	/// Must be called before the asteroid can leave the screen, because Update then calls
	/// parent.AsteroidOffScreen.
	/// </summary>
	public void SetParent(MenuBackground parent){
		transform.parent = parent.transform;
		this.parent = parent;
	}

	public void InitAsteroid(float angle, float speed){
		movementAngle = angle;
		movementSpeed = speed;

		moveToPos = HelperMethods.FindPointAtAngle(transform.position, movementAngle, distanceToMove);

		transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
	}

	public void StartMovement(){
		offScreen = false;
		moveObject = true;
	}

	public void StopMovement(){
		offScreen = true;
		moveObject = false;
	}

	void Update(){
		if (moveObject){
			// MoveTowards returns the target exactly once it is within reach, so this equality
			// holds on arrival.
			if (transform.position == moveToPos){
				moveToPos = HelperMethods.FindPointAtAngle(transform.position, movementAngle, distanceToMove);
			}

			Vector3 newPos = Vector3.MoveTowards(transform.position, moveToPos, movementSpeed);

			transform.position = newPos;
		}

		if (GameManager.sharedInstance != null){
			// Off-screen means past the right edge by three times the x scale, or below the
			// bottom. offScreen makes sure the report happens only once per trip.
			if (transform.position.x >= GameManager.sharedInstance.screenWidth/2 + transform.localScale.x*3 || transform.position.y <= GameManager.sharedInstance.screenHeight/2 * -1){
				if (!offScreen){
					StopMovement();
					parent.AsteroidOffScreen(this);
				}
			}
		}
	}
}

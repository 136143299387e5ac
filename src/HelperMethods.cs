using UnityEngine;

public class HelperMethods : MonoBehaviour
{
	//Device info - Currently only used for android

	//Get the SDK int, to determine how to display nav buttons.  If below SDK 19, the device
	//does not have the nav buttons on screen.
	public static int GetSDKInt()
	{
		// This works on Android only. It reads Build.VERSION.SDK_INT through JNI, and the using
		// block releases the Java class reference.
		using (AndroidJavaClass buildVersionClass = new AndroidJavaClass("android.os.Build$VERSION"))
		{
			return buildVersionClass.GetStatic<int>("SDK_INT");
		}
	}



	//Hepler methods
	public static float atan2_XY(Vector3 from, Vector3 to)
	{
		// Returns radians in the range -π to π and ignores z, whereas FindPointAtAngle takes
		// degrees.
		return Mathf.Atan2(to.y - from.y, to.x - from.x);
	}

	//Returns a position based off of angle and distance
	public static Vector3 FindPointAtAngle(Vector3 position, float angle, float distance)
	{
		Vector3 desiredPosition = Vector3.zero;

		// The angle is in degrees, with 0 along +x and rising counterclockwise. The result's z is
		// always 0. For example, (1,1) at 90° and distance 2 gives about (1,3,0).
		angle *= Mathf.Deg2Rad;
		float ySin = Mathf.Sin(angle)*distance;
		float xSin = Mathf.Cos(angle)*distance;

		desiredPosition = new Vector3(position.x + xSin, position.y + ySin, 0f);

		return desiredPosition;
	}


	//Returns game object or null, if no child object with the given name exists
	public static GameObject FindChildObjectWithName(GameObject parentObject, string name)
	{
		GameObject returnObject = null;
		if(parentObject.transform.childCount > 0)
		{
			Transform foundTransform = parentObject.transform.Find(name); 
			if(foundTransform != null)
			{
				returnObject = foundTransform.gameObject;
			}
		}
		return returnObject;
	}


	public static GameObject FindObjectWithName(string name)
	{
		return GameObject.Find(name);
	}
	

	public static void GameOver(DeathType deathType = DeathType.Explode)
	{
		// Every broadcast scans all active GameObjects. Objects without the handler are skipped
		// silently.
		Object[] objects = GameObject.FindObjectsOfType(typeof (GameObject));
		foreach (GameObject go in objects)
		{
			// deathType is passed to each OnGameOver receiver.
			go.SendMessage("OnGameOver", deathType, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void PauseGame()
	{
		Object[] objects = GameObject.FindObjectsOfType(typeof (GameObject));
		foreach (GameObject go in objects)
		{
			go.SendMessage("OnPauseGame", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void StartGame()
	{
		Object[] objects = GameObject.FindObjectsOfType(typeof (GameObject));
		foreach (GameObject go in objects)
		{
			go.SendMessage("OnStartGame", SendMessageOptions.DontRequireReceiver);
		}
	}	

	public static void ResumeWithVelocity()
	{
		Object[] objects = GameObject.FindObjectsOfType(typeof (GameObject));
		foreach (GameObject go in objects)
		{
			go.SendMessage("OnResumeWithVelocity", SendMessageOptions.DontRequireReceiver);
		}
	}	

	public static void ContinueButtonPressed()
	{
		Object[] objects = GameObject.FindObjectsOfType(typeof (GameObject));
		foreach (GameObject go in objects)
		{
			go.SendMessage("OnContinueButtonPressed", SendMessageOptions.DontRequireReceiver);
		}
	}	


	public static void ResetGame()
	{
		Object[] objects = GameObject.FindObjectsOfType(typeof (GameObject));
		foreach (GameObject go in objects)
		{
			go.SendMessage("OnResetGame", SendMessageOptions.DontRequireReceiver);
		}
	}

}

/*
 * Moves this object along a quadratic Bezier curve from a start point to an end point, bending to
 * a random side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplinePath : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Vector3 point1 = new Vector3 (0,0);
		Vector3 point2 = new Vector3 (40, 40);
		StartCoroutine(AnimateToPoint (point1, point2, 1.5f));
	}

	// Update is called once per frame
	void Update () {

	}

	public IEnumerator AnimateToPoint(Vector3 startPoint, Vector3 endPoint, float speed)
	{
		float ControlPointX = 0;
		float ControlPointY = 25;
		float BezierTime = 0;

		float distanceX = startPoint.x - endPoint.x;
		float distanceY = startPoint.y - endPoint.y;

		float squared = Mathf.Abs(distanceX * distanceX + distanceY * distanceY);
		float distance = Mathf.Sqrt(squared);
		distanceX /= distance;
		distanceY /= distance;

		// The control point lies 25–75% of the start–end distance from the start, at right angles
		// to the line. For (0,0) to (40,40) at 50% it is (20,-20), or (-20,20) when mirrored
		// through the start.
		float percent = Random.Range (0.25f, 0.75f);
		float newDistance = distance * percent;

		float newX = startPoint.x - newDistance * distanceY;
		float newY = startPoint.y + newDistance * distanceX;

		int sign = Random.Range (0, 100);
		if (sign >= 50) {
			newX = 2 * startPoint.x - newX;
			newY = 2 * startPoint.y - newY;
		}

		ControlPointX = newX;
		ControlPointY = newY;

		while (true)
		{
			// Speed is curve progress per second, so 1.5 finishes in about 0.67 s; the last step
			// snaps to the end point.
			BezierTime += Time.deltaTime * speed;
			if (BezierTime >= 1)
				break;

			float CurveX = (1-BezierTime) * (1-BezierTime) * startPoint.x + 2 * BezierTime * (1-BezierTime) * ControlPointX + BezierTime * BezierTime * endPoint.x;
			float CurveY = (1-BezierTime) * (1-BezierTime) * startPoint.y + 2 * BezierTime * (1-BezierTime) * ControlPointY + BezierTime * BezierTime * endPoint.y;

			transform.position = new Vector3(CurveX,CurveY, 0);

			yield return null;
		}

		transform.position = endPoint;
	}

}

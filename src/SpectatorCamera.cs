/*
 * Orbits the owning client's camera around target. A one-finger drag changes yaw and pitch, pitch
 * stays between yMinLimit and yMaxLimit, and the camera eases toward a point distance behind the
 * target. Clients that do not own the view never move it.
 */
using UnityEngine;

public class SpectatorCamera : Photon.MonoBehaviour
{
	public Transform target;
	public float distance = 1.5f;
	public int cameraSpeed = 5;
	public float xSpeed = 175.0f;
	public float ySpeed = 75.0f;
	public int yMinLimit = 10;
	public int yMaxLimit = 80; 
	public float minDistance = 0.5f;
	public float maxDistance = 1.5f;
	public float pinchSpeed;
	private float lastDist; 
	private float curDist; 		 
	private float x = 0.0f;
	private float y = 0.0f;
	private Touch touch;

	void Start ()
	{ 
		if (photonView.isMine) {
			// The one-second delay makes FStart seed the angles from the camera's pose at that
			// later time.
			Invoke ("FStart", 1);
		}
	}

	void FStart ()
	{ 
		if (photonView.isMine) {
			var angles = transform.eulerAngles;
			x = angles.y;
			y = angles.x;
		}
	}

	void Update ()
	{
		if (photonView.isMine) {
			if (target) {
				// Keeps distance within minDistance and maxDistance even if it was set outside
				// them.
				distance = Mathf.Clamp (distance, minDistance, maxDistance);
				if (Input.touchCount == 1) {
					if (Input.GetTouch (0).phase == TouchPhase.Moved) {
						touch = Input.GetTouch (0);
						x += touch.deltaPosition.x * xSpeed * 0.02f;
						y -= touch.deltaPosition.y * ySpeed * 0.02f;
					}
				}
				y = ClampAngle (y, yMinLimit, yMaxLimit);
				Quaternion rotation = Quaternion.Euler (y, x, 0);
				Vector3 position = new Vector3 (0.0f, 0.0f, -distance);
				Vector3 resultPos = rotation * position + target.position;
				transform.position = Vector3.Lerp (transform.position, resultPos, cameraSpeed * Time.deltaTime);
				transform.rotation = rotation;
			}
		}
	}

	static float ClampAngle (float angle, float min, float max)
	{
		// Wraps only once by 360 before clamping; for example, 400 becomes 40, which then fits the
		// 10 to 80 range.
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}

using UnityEngine;

public static class PositionChanger{

	public static Vector3 toCameraDirection;
	public static Quaternion CamRotation;

	/// <summary>
	/// Must run before MovePosition. toCameraDirection becomes a unit direction from a fixed point
	/// toward the camera.
	/// </summary>
	public static void CalculateVector(){

		Transform cameraTransform = Camera.main.transform;
		CamRotation = cameraTransform.rotation;

		toCameraDirection = cameraTransform.position - new Vector3(-5,0,2);

		toCameraDirection.Normalize();

	}
        
    public static Vector3 MovePosition(GameObject img, int layer){

		// The offset is (random 0..1 + layer) / 7. For example, layer 4 moves the image 0.57
		// to 0.71 units along toCameraDirection.
		Vector3 offsetVector = toCameraDirection * (Random.value + layer)/(7);

		img.transform.position += offsetVector;

		return offsetVector;
	}
}

using UnityEngine;

public static class PositionChanger{

	public static Vector3 magicVector;
	public static Quaternion CamRotation;

	/// <summary>
	/// Must run before MovePosition. magicVector becomes a unit direction from a fixed point toward
	/// the camera.
	/// </summary>
	public static void CalculateVector(){

		Transform cameraTransform = Camera.main.transform;
		CamRotation = cameraTransform.rotation;

		magicVector = cameraTransform.position - new Vector3(-5,0,2);

		magicVector.Normalize();

	}
        
    public static Vector3 MovePosition(GameObject img, int position){

		// The offset is (random 0..1 + position) / 7. For example, position 4 moves the image 0.57
		// to 0.71 units along magicVector.
		Vector3 offsetVector = magicVector * (Random.value + position)/(7);

		img.transform.position += offsetVector;

		return offsetVector;
	}
}

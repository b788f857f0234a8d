using UnityEngine; 

public class MainMenuShooterHelper : MonoBehaviour
{
	public Rigidbody ShooterRigidbody; 
	public SphereShadowControl SphereShadow; 
	public MeshRenderer ShooterRenderer; 

	private Vector3 DestinationPosition; 

	/// <summary>
	/// Enabling the component starts FixedUpdate. It disables itself once the rigidbody position
	/// equals the destination.
	/// </summary>
	public void StartMovement(Vector3 DestinationPositionInput)
	{
		DestinationPosition = DestinationPositionInput; 
		enabled = true; 
	}

	private void FixedUpdate()
	{
		// Each step moves toward DestinationPosition by its length scaled by frame time, stopping on it.
		ShooterRigidbody.MovePosition (Vector3.MoveTowards (ShooterRigidbody.position, DestinationPosition, DestinationPosition.magnitude * Time.deltaTime)); 
		if (ShooterRigidbody.position == DestinationPosition)
		{
			enabled = false; 
		}
	}
}

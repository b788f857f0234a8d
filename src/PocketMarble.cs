/*
 * Reports a marble's collisions to shared audio and gameplay handlers, holds its state flags, and
 * shows or hides its shadow with the component.
 */
using UnityEngine;

public class PocketMarble : MonoBehaviour
{
	public Rigidbody RigidbodyMarble;
	public bool MarkedForRetrieval { get; set; }
	public bool Ejected { get; set; }
	public bool Entered { get; set; }
	public bool Pocketed { get; set; }
	public bool InWallCollision { get; set; }

	public SphereShadowControl SphereShadow;

	void OnCollisionEnter(Collision Helper)
	{
		// Pocketed marbles make no collision sound and register no hits.
		if (Pocketed)
			return;
		if (Persist.PhysicsAudio is object)
		{
			Persist.PhysicsAudio.RegisterCollision(Helper);
			// Hits are marked only while PhysicsAudio exists and the other collider's name
			// contains "Marble".
			if (Helper.collider.name.Contains("Marble"))
				Persist.PocketGameplay.MarkHit(this, Helper.gameObject);
		}
	}

	void OnEnable()
	{
		// Any exception, such as an unassigned SphereShadow, is swallowed.
		try
		{
			SphereShadow.gameObject.SetActive(true);
		}
		catch { }
	}

	void OnDisable()
	{
		try
		{
			SphereShadow.gameObject.SetActive(false);
		}
		catch { }
	}
}

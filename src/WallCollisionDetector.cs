/*
 * Reports each marble that leaves this trigger to the gameplay handler that GameType selects:
 * "Spin", "Pocket" or "Magnet".
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WallCollisionDetector : MonoBehaviour
{
    public string GameType;

    private void OnTriggerExit(Collider ExitingObject)
    {
        // Nothing is reported while Persist.PhysicsAudio exists with collision sounds off, as
        // TutorialControl sets them; with no PhysicsAudio, the check is skipped.
        if (Persist.PhysicsAudio != null)
        {
            if (!Persist.PhysicsAudio.BallCollisionSoundsEnabled)
            {
                return;
            }
        }

        Transform ExitingTransform = ExitingObject.transform;

        // Only objects on the Marbles layer whose names lack "Rake" count, and any other GameType
        // value reports nothing.
        if (ExitingTransform.gameObject.layer == LayerMask.NameToLayer("Marbles"))
        {
            if (!ExitingTransform.name.Contains("Rake"))
            {
                Rigidbody ExitingRigidbody = ExitingObject.GetComponent<Rigidbody>();

                if (GameType == "Spin")
                {
                    Persist.SpinGameplay.WallCollisionSphere(ExitingRigidbody);
                }

                if (GameType == "Pocket")
                {
                    Persist.PocketGameplay.WallCollisionSphere(ExitingRigidbody);
                }

                if (GameType == "Magnet")
                {
                    Persist.MagnetGameplay.WallCollisionSphere(ExitingRigidbody);
                }
            }
        }
    }
}

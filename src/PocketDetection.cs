/*
 * Pocket trigger: an entering marble is scored, marked pocketed, shadow hidden, border lit and the
 * rake told. An entering shooter is flagged for retrieval and pocketed, breaks the streak and
 * counts a shooter error.
 */
using UnityEngine;

public class PocketDetection : MonoBehaviour
{
    private void OnTriggerEnter(Collider Helper)
    {
        if (Helper.gameObject)
        {
            PocketMarble marbleScript = Helper.GetComponent<PocketMarble>();

            if (marbleScript)
            {
                // Must run before Pocketed is set, since PocketedMarblesIncrement only scores a
                // marble not yet pocketed.
                Persist.PocketGameplay.PocketedMarblesIncrement(marbleScript);

                marbleScript.Pocketed = true;

                marbleScript.SphereShadow.gameObject.SetActive(false);

                // With false, finding every marble pocketed only stops the timer here.
                Persist.PocketGameplay.PocketedMarblesCount(false);

                Persist.PocketRotationDome.LightControl.BorderLightUp(1);

                if (Persist.PhysicsAudio != null)
                {
                    Persist.PhysicsAudio.PocketBottomHit(0.2f);
                }

                Persist.PocketGameplay.Rake.MarblePocketed = true;
            }

            ShooterControl shooterScript = Helper.GetComponent<ShooterControl>();

            if (shooterScript)
            {
                Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = true;

                Persist.PocketGameplay.CurrentShooter.Pocketed = true;

                Persist.PocketRotationDome.LightControl.BorderLightUp(2);
                if (Persist.PhysicsAudio != null)
                {
                    Persist.PhysicsAudio.PocketBottomHit(0.2f);
                }

                Persist.PocketGameplay.ScoreControl.ResetStreak(false);
                Persist.PocketGameplay.ScoreControl.ShooterErrors += 1;
                shooterScript.SphereShadow.gameObject.SetActive(false);
            }
        }
    }
}

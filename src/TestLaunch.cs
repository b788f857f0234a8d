/*
 * Sets up a repeatable physics shot between two bodies. Awake stores the start positions and gives
 * two other spheres a one-off forward push. Shoot saves the current layout and then strikes the
 * shooter toward the marble, and ResetTest puts both bodies back where the last save left them.
 */
using UnityEngine;

public class TestLaunch : MonoBehaviour
{
    public Rigidbody TestShooter;
    public Rigidbody TestMarble;
    public Rigidbody Sphere1;
    public Rigidbody Sphere2;
    Vector3 ShooterPosition;
    Vector3 MarblePosition;

    private void Awake()
    {
        ShooterPosition = TestShooter.transform.position;
        MarblePosition = TestMarble.transform.position;
        // The force acts at a point one scale-width behind each sphere along world forward,
        // pointing forward, so its line passes through the centre and adds no spin.
        Sphere1.AddForceAtPosition(Vector3.forward * 2f, Sphere1.transform.position - Vector3.forward * Sphere1.transform.localScale.x);
        Sphere2.AddForceAtPosition(Vector3.forward * 2f, Sphere2.transform.position - Vector3.forward * Sphere2.transform.localScale.x);
    }
    public void ResetTest()
    {
        TestShooter.transform.position = ShooterPosition;
        TestMarble.transform.position = MarblePosition;
        TestShooter.Sleep();
        TestMarble.Sleep();
    }
    public void Shoot()
    {
        Vector3 ShootDirection = (TestMarble.position - TestShooter.position).normalized;
        // Flattening after normalizing shortens the vector when the bodies differ in height, e.g.
        // (0.6, 0.8, 0) becomes (0.6, 0, 0), which weakens the impulse.
        ShootDirection.y = 0;
        Vector3 ShootPoint = GetContactPoint(ShootDirection);
        // Saving here makes ResetTest return to the layout from just before this shot, not the one
        // from Awake.
        ShooterPosition = TestShooter.transform.position;
        MarblePosition = TestMarble.transform.position;
        TestShooter.AddForceAtPosition(ShootDirection * 0.3f, ShootPoint, ForceMode.Impulse);
    }
    public Vector3 GetContactPoint(Vector3 ShootDirection)
    {
        // The ray starts one scale-width behind the shooter, raised by a fraction of its height,
        // and runs along the shot direction.
        Physics.Raycast(TestShooter.transform.position - TestShooter.transform.localScale.x * ShootDirection + new Vector3(0f, TestShooter.transform.localScale.y / 2.4f, 0f), ShootDirection, out RaycastHit HitPoint);
        return HitPoint.point;
    }
}

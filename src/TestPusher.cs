/*
 * Moves marbles along horizontal lines toward or away from the world's vertical axis through the
 * origin. Start draws the holder's child marbles inward. Push throws the listed marbles outward,
 * logs their pose and sets Pushed, after which FixedUpdate logs resting marbles each physics step
 * until all of them sleep. Pull, PushQuick and PushShooter apply other inward or outward impulses
 * without that logging.
 */
using UnityEngine;


public class TestPusher : MonoBehaviour
{
    public Rigidbody[] PushMarbles;
    public GameObject TriggerMarblesHolder;
    public Rigidbody CurrentShooter;
    bool Pushed;
    Vector3 DirectionHolder;
    void Start()
    {
        foreach (Rigidbody Marble in TriggerMarblesHolder.GetComponentsInChildren<Rigidbody>())
        {
            Vector3 MarblePosition = Marble.transform.position;
            // The target is the axis point at the marble's own height, so only x and z count. A
            // marble at (3, 1, 4) gets (-3, 0, -4) / 5 * 0.06 = (-0.036, 0, -0.048), and a marble
            // on the axis gets no push.
            DirectionHolder = (new Vector3(0f, MarblePosition.y, 0f) - MarblePosition).normalized * 0.06f;
            Marble.AddForce(DirectionHolder, ForceMode.Impulse);
        }
    }
    public void Push()
    {
        Vector3 MarblePosition;
        Vector3 MarbleRotation;
        foreach (Rigidbody Marble in PushMarbles)
        {
            MarblePosition = Marble.transform.position;
            MarbleRotation = Marble.transform.rotation.eulerAngles;
            Debug.Log("Name: " + Marble.name + " Position: " + MarblePosition.x.ToString() + ";" + MarblePosition.y.ToString() + ";" + MarblePosition.z.ToString()
                + " Rotation: " + MarbleRotation.x.ToString() + ";" + MarbleRotation.y.ToString() + ";" + MarbleRotation.z.ToString());
            // This is the reverse of Start's direction, with twice the strength.
            DirectionHolder = (MarblePosition - new Vector3(0f, MarblePosition.y, 0f)).normalized * 0.12f;
            Marble.AddForce(DirectionHolder, ForceMode.Impulse);
        }
        // This flag turns on the rest logging in FixedUpdate.
        Pushed = true;
    }
    void FixedUpdate()
    {
        if (Pushed)
        {
            // Pushed clears only when every marble sleeps in the same step, so a marble that
            // settles early is logged again on each step. An empty array clears the flag on the
            // first step.
            bool allSleeping = true;
            foreach (Rigidbody Marble in PushMarbles)
            {
                if (Marble.IsSleeping())
                {
                    Vector3 MarblePosition = Marble.transform.position;
                    Vector3 MarbleRotation = Marble.transform.rotation.eulerAngles;
                    Debug.Log("Rest Position: " + MarblePosition.x.ToString() + ";" + MarblePosition.y.ToString() + ";" + MarblePosition.z.ToString()
                        + " Rest Rotation: " + MarbleRotation.x.ToString() + ";" + MarbleRotation.y.ToString() + ";" + MarbleRotation.z.ToString());
                }
                else
                {
                    allSleeping = false;
                }
            }
            if (allSleeping)
            {
                Pushed = false;
            }
        }
    }
    public void Pull()
    {
        foreach (Rigidbody Marble in PushMarbles)
        {
            Vector3 MarblePosition = Marble.transform.position;
            // Same strength as Push but inward, and it neither logs nor sets Pushed.
            DirectionHolder = (new Vector3(0f, MarblePosition.y, 0f) - MarblePosition).normalized * 0.12f;
            Marble.AddForce(DirectionHolder, ForceMode.Impulse);
        }
    }
    public void PushQuick()
    {
        foreach(Rigidbody Marble in TriggerMarblesHolder.GetComponentsInChildren<Rigidbody>())
        {
            Vector3 MarblePosition = Marble.transform.position;
            // This acts on the holder's children rather than PushMarbles, outward and with the
            // largest impulse.
            DirectionHolder = (MarblePosition - new Vector3(0f, MarblePosition.y, 0f)).normalized * 0.2f;
            Marble.AddForce(DirectionHolder, ForceMode.Impulse);
        }
    }
    public void PushShooter()
    {
        // The shooter gets the same outward push, using its rigidbody position.
        CurrentShooter.AddForce((CurrentShooter.position - new Vector3(0f, CurrentShooter.position.y, 0f)).normalized * 0.15f, ForceMode.Impulse);
    }
}

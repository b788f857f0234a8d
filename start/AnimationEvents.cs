// The host's part for Unity's animator: when a state is set, the animation events that the state plays are
// sent to the animator's object once the state has run its length.
using System.Collections.Generic;
using UnityEngine;

public static class AnimationEvents
{
    private static readonly List<(float Time, GameObject Target, string Message)> Pending = new List<(float, GameObject, string)>();

    // The main menu animator's states and the events they play (any other main menu state plays FinishActionExecute).
    private static readonly Dictionary<(string, int), string[]> MainMenuEvents = new Dictionary<(string, int), string[]>
    {
        { ("MainMenuLeftState", 2), new[] { "TriggerExtensionSound", "MainMenuLoadedActionsTrigger" } },
        { ("MainMenuRightState", 2), new string[0] },
        { ("SideMenusRightState", 4), new[] { "AnimationFinishShooterMaterialLoad", "FinishActionExecute" } }
    };

    // The shooter unlock notice plays its animation when its animator is switched on: two sounds, then it hides itself.
    private static readonly string[] NotificationEvents = { "TriggerExtensionSound", "TriggerUnlockSound", "DisableNotification" };
    private static readonly HashSet<Animator> NotificationsPlaying = new HashSet<Animator>();

    // The loading screen's how-to-play demo loops one state while its animator runs, spread over the state's length:
    // set up, show the shooter, number the steps (placing, aiming, power, the rest), show the aiming line and aim,
    // hide it and shoot; the Spin demo (SpinFlag) numbers three steps and shoots with spin. "Name:n" sends n with the
    // message.
    private static readonly string[] DemoEvents = { "ResetAnimation", "ShowShooter", "ChangeActionIndex", "ChangeActionIndex", "ToggleAimingHelper:1", "AimCenter", "ChangeActionIndex", "ToggleAimingHelper:0", "Shoot", "ChangeActionIndex", "ChangeActionIndex" };
    private static readonly string[] SpinDemoEvents = { "ResetAnimation", "ShowShooter", "ChangeActionIndex", "ToggleAimingHelper:1", "AimCenter", "ChangeActionIndex", "ToggleAimingHelper:0", "ShootWithSpin", "ChangeActionIndex", "ChangeActionIndex" };
    private static readonly Dictionary<Animator, float> DemosPlaying = new Dictionary<Animator, float>();

    public static void Register()
    {
        Pending.Clear();
        NotificationsPlaying.Clear();
        DemosPlaying.Clear();
        Animator.ParameterChanged -= OnParameterChanged;
        Animator.ParameterChanged += OnParameterChanged;
        EngineLoop.FrameEnded += Dispatch;
    }

    private static void OnParameterChanged(Animator animator, string parameter, object value)
    {
        string[] messages = null;
        if (animator.GetComponent<AnimatedMenuHelper>() != null && value is int state)
        {
            messages = MainMenuEvents.TryGetValue((parameter, state), out string[] found) ? found : new[] { "FinishActionExecute" };
        }
        foreach (string message in messages ?? new string[0])
        {
            Pending.Add((Time.time + animator.StateLength, animator.gameObject, message));
        }
    }

    private static void Dispatch()
    {
        foreach (ShooterUnlockNotification notification in EngineLoop.LiveObjects<ShooterUnlockNotification>())
        {
            Animator animator = notification.ShooterUnlockNotificationAnimator;
            if (!animator.isActiveAndEnabled)
            {
                NotificationsPlaying.Remove(animator);
            }
            else if (NotificationsPlaying.Add(animator))
            {
                for (int i = 0; i < NotificationEvents.Length; i++)
                {
                    Pending.Add((Time.time + animator.StateLength * (i + 1) / NotificationEvents.Length, notification.gameObject, NotificationEvents[i]));
                }
            }
        }
        foreach (TutorialControl demo in EngineLoop.LiveObjects<TutorialControl>())
        {
            Animator animator = demo.DisplayAnimator;
            if (!animator.isActiveAndEnabled)
            {
                DemosPlaying.Remove(animator);
            }
            else if (!DemosPlaying.TryGetValue(animator, out float loopEnd) || loopEnd <= Time.time)
            {
                string[] events = animator.GetBool("SpinFlag") ? SpinDemoEvents : DemoEvents;
                for (int i = 0; i < events.Length; i++)
                {
                    Pending.Add((Time.time + animator.StateLength * i / events.Length, demo.gameObject, events[i]));
                }
                DemosPlaying[animator] = Time.time + animator.StateLength;
            }
        }
        foreach ((float Time, GameObject Target, string Message) item in Pending.ToArray())
        {
            if (item.Time <= UnityEngine.Time.time)
            {
                Pending.Remove(item);
                if (item.Target)
                {
                    string[] call = item.Message.Split(':');
                    item.Target.SendMessage(call[0], call.Length > 1 ? (object)int.Parse(call[1]) : null);
                }
            }
        }
    }
}

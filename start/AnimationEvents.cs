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

    public static void Register()
    {
        Pending.Clear();
        NotificationsPlaying.Clear();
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
        foreach ((float Time, GameObject Target, string Message) item in Pending.ToArray())
        {
            if (item.Time <= UnityEngine.Time.time)
            {
                Pending.Remove(item);
                if (item.Target)
                {
                    item.Target.SendMessage(item.Message);
                }
            }
        }
    }
}

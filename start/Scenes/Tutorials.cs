// What the three playgrounds' interactive tutorials read, as their scenes hold it: the instruction box (the scene's
// input window), the drag hand with its animator and sprites, the power notifier (its image and text), for Spin the
// help and wind-up buttons' marks and the wind-up button's own holder; the balls' shadows following the balls, the
// aiming line's reach and the contact point's red dot. The pointing arrow, position marker and notifier material are
// the filling's new objects. Each set-up calls its Add… at its end.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Tutorials
{
    public static void AddPocket(PocketPlaygroundStart start)
    {
        PocketTutorialControl tutorial = start.TutorialControl;
        Transform canvas = start.GameplayInput.GameplayUI.transform;
        tutorial.InstructionText = start.OutcomeControl.InputWindow;
        tutorial.DragHandHolder = Parts.Child<Animator>(canvas, "DragHand");
        tutorial.TutorialNotifierHolder = Parts.Child<Image>(canvas, "TutorialNotifier");
        tutorial.TutorialNotifierText = Parts.Child<Text>(tutorial.TutorialNotifierHolder.transform, "TutorialNotifierText");
        FollowShadows(start.ShooterInput, start.PocketMarblesInput.ConvertAll(marble => marble.SphereShadow));
        AimingReach(start.GameplayInput.AngleControlInput);
    }

    public static void AddSpin(SpinPlaygroundStart start)
    {
        SpinTutorialControl tutorial = start.TutorialControl;
        Transform canvas = start.SpinGameplayInput.GameplayUI.transform;
        tutorial.InstructionText = start.OutcomeControl.InputWindow;
        tutorial.DragHandHolder = Parts.Child<Animator>(canvas, "DragHand");
        tutorial.DragHandImage = tutorial.DragHandHolder.gameObject.AddComponent<Image>();
        tutorial.DragHandImageSprites = Parts.Sprites("DragHand", 2);
        tutorial.TutorialNotifierHolder = Parts.Child<Image>(canvas, "TutorialNotifier");
        tutorial.TutorialNotifierText = Parts.Child<Text>(tutorial.TutorialNotifierHolder.transform, "TutorialNotifierText");
        // The help button's and the wind-up button's tutorial marks.
        tutorial.HelperButtonsElements = new[] { Parts.Child<Image>(canvas, "HelpMark").gameObject, Parts.Child<Image>(canvas, "WindUpMark").gameObject };
        FollowShadows(start.ShooterInput, start.SpinMarblesInput.ConvertAll(marble => marble.SphereShadow));
        AimingReach(start.SpinGameplayInput.AngleControlInput);
        SpinDot(start.SpinGameplayInput.ShooterContactPoint);
        // The wind-up button sits in its own holder, which the tutorial hides until it explains the button.
        if (start.SpinGameplayInput.WindUpButton.transform.parent == canvas)
        {
            start.SpinGameplayInput.WindUpButton.transform.SetParent(Parts.Child<CanvasGroup>(canvas, "WindUpHolder").transform);
        }
    }

    public static void AddMagnet(MagnetPlaygroundStart start)
    {
        MagnetTutorialControl tutorial = start.TutorialControl;
        Transform canvas = start.MagnetGameplayInput.GameplayUI.transform;
        tutorial.InstructionText = start.OutcomeControl.InputWindow;
        tutorial.DragHandHolder = Parts.Child<Animator>(canvas, "DragHand");
        tutorial.DragHandImage = tutorial.DragHandHolder.gameObject.AddComponent<Image>();
        tutorial.DragHandImageSprites = Parts.Sprites("DragHand", 2);
        tutorial.TutorialNotifierHolder = Parts.Child<Image>(canvas, "TutorialNotifier");
        tutorial.TutorialNotifierText = Parts.Child<Text>(tutorial.TutorialNotifierHolder.transform, "TutorialNotifierText");
        FollowShadows(start.ShooterInput, start.MagnetMarblesInput.ConvertAll(marble => marble.SphereShadow));
        AimingReach(start.MagnetGameplayInput.AngleControlInput);
        SpinDot(start.MagnetGameplayInput.ShooterContactPoint);
    }

    // The balls' shadows follow their balls (the tutorials place the cue ball by its shadow): their constraints are
    // active, as in the scene.
    private static void FollowShadows(ShooterControl shooter, List<SphereShadowControl> shadows)
    {
        shooter.SphereShadow.ShadowConstraint.constraintActive = true;
        shadows.ForEach(shadow => shadow.ShadowConstraint.constraintActive = true);
    }

    // The aiming line's reach, which the tutorials' aim points lie at (the scene's values, unless the set-up gave some).
    private static void AimingReach(AngleControl angle)
    {
        if (angle.MaxExtend == 0f)
        {
            angle.MinExtend = 0.15f;
            angle.MaxExtend = 0.6f;
        }
    }

    // The contact point's red dot (an image the tutorials show and hide) and how far it follows a drag, unless the
    // set-up gave them.
    private static void SpinDot(ShooterContactPointControl contact)
    {
        if (contact.Target == null)
        {
            contact.Target = (RectTransform)Parts.Child<Image>(contact.Holder.transform, "Target").transform;
            contact.ContactPointSelectorSensitivity = 1f;
        }
    }
}

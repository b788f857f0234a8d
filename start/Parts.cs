// Small builders for the set-ups: the arrays and prefabs that a scene file would hold.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each builder makes fresh top-level objects named from the given name; only Child and the
/// builders that use it place an object under a parent.
/// </summary>
public static class Parts
{
    /// <summary>
    /// Makes count objects named name plus their index ("Star0", "Star1", ...), each with one new
    /// T. A count of 0 gives an empty array, and a negative count throws when the array is created.
    /// </summary>
    public static T[] Many<T>(string name, int count) where T : Component
    {
        T[] parts = new T[count];
        for (int i = 0; i < count; i++)
        {
            parts[i] = new GameObject(name + i).AddComponent<T>();
        }
        return parts;
    }

    /// <summary>
    /// Builds the same way as Many but gives bare objects with no component.
    /// </summary>
    public static GameObject[] Objects(string name, int count)
    {
        GameObject[] parts = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            parts[i] = new GameObject(name + i);
        }
        return parts;
    }

    /// <summary>
    /// Each sprite covers the whole of its own new 1x1 texture, with its pivot at the lower-left
    /// corner (Vector2.zero), and is named name plus its index.
    /// </summary>
    public static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprites[i].name = name + i;
        }
        return sprites;
    }

    public static GameObject Prefab<T>(string name) where T : Component => EngineLoop.CreatePrefab(name, root => root.AddComponent<T>());

    /// <summary>
    /// The object is made first and then placed under parent.
    /// </summary>
    public static GameObject Child(Transform parent, string name)
    {
        GameObject made = new GameObject(name);
        made.transform.SetParent(parent);
        return made;
    }

    public static T Child<T>(Transform parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    // A playground's charge button.
    public static ShootButtonControl ShootButton(Transform ui)
    {
        ShootButtonControl shoot = Child(ui, "ShootButton").AddComponent<ShootButtonControl>();
        shoot.ButtonImage = shoot.gameObject.AddComponent<Image>();
        shoot.ButtonStates = Sprites("ShootButton", 2);
        // The halo is a sibling of the button under ui, not its child, so hiding the button leaves
        // the halo as it is.
        shoot.PowerHaloImage = Child(ui, "PowerHalo").AddComponent<Image>();
        shoot.FullCharge = 1f;
        shoot.Plateau = 0.5f;
        return shoot;
    }

    // A button whose release calls up.
    public static MoustacheButton Button(Transform parent, string name, UnityAction up)
    {
        MoustacheButton button = Child<MoustacheButton>(parent, name);
        // A new event per button, so up is the only listener that release calls.
        button.UpActions = new UnityEvent();
        button.UpActions.AddListener(up);
        return button;
    }

    // A playground's ball button, which starts the aiming.
    public static GameObject BallButton(Transform ui, UnityAction startAiming)
    {
        GameObject button = Button(ui, "BallButton", startAiming).gameObject;
        // The Image goes on after Button has made the object, so the ball button has a graphic and
        // no other state.
        button.AddComponent<Image>();
        return button;
    }
}

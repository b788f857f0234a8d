// The prefabs and assets that Addressables hands out: the "PrefabElements" audio players, the shooters'
// "<ID>_Additional" decorations and the "ShooterThumbnails" label.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AddressableAssets;

public static class Prefabs
{
    /// <summary>
    /// Rebuilds every registration, since ClearRegistrations drops the keys and labels of any
    /// earlier call. Rows come from ShooterMaterialsFile.txt in Addressables.DataFolder, and
    /// File.ReadAllLines throws if that file is missing.
    /// </summary>
    public static void Register()
    {
        Addressables.ClearRegistrations();
        Addressables.RegisterLabel("PrefabElements", new Object[] { MusicPlayer(), SoundPlayerUI(), SoundPlayerPhysics() });

        List<Object> thumbnails = new List<Object>();
        foreach (string line in File.ReadAllLines(Path.Combine(Addressables.DataFolder, "ShooterMaterialsFile.txt")))
        {
            string[] columns = line.Split('\t');
            // Rows with fewer than six columns are skipped, and a blank line splits into one empty
            // column and lands here. Only two columns are read: column 0, the shooter id used in
            // every key, and column 3.
            if (columns.Length < 6)
            {
                continue;
            }
            // Each thumbnail is a 1×1 sprite over a new blank texture. The next line names it
            // after the row's id, so id ABC12 gives ABC12_thumbnail.
            thumbnails.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
            thumbnails[thumbnails.Count - 1].name = columns[0] + "_thumbnail";
            // Only the exact text 1 in column 3 gives the shooter a decoration, so 01 or 1 with a
            // space does not.
            if (columns[3] == "1")
            {
                Addressables.Register(columns[0] + "_Additional", Decoration(columns[0]));
            }
        }
        Addressables.RegisterLabel("ShooterThumbnails", thumbnails);
    }

    private static GameObject MusicPlayer() => EngineLoop.CreatePrefab("MusicPlayerPrefab", root =>
    {
        MoustacheMusicControl music = root.AddComponent<MoustacheMusicControl>();
        music.MusicAudioSource = root.AddComponent<AudioSource>();
        music.FadeHelper = root.AddComponent<MoustacheAudioFade>();
        // The control and its fade helper share the one AudioSource, so fades act on the music
        // being played.
        music.FadeHelper.Audio = new[] { music.MusicAudioSource };
        music.Tracks = new List<MoustacheMusicControl.MoustacheMusicTrack>();
        // 0 menu (and Spin's first), Spin {0, 1}, Magnet {2, 3}, Pocket {4, 5}; two-minute tracks loaded by name.
        for (int i = 0; i < 6; i++)
        {
            music.Tracks.Add(new MoustacheMusicControl.MoustacheMusicTrack { Clip = "MusicTrack" + i });
            // The key passed to Register must equal the track's Clip string, MusicTrack0 to
            // MusicTrack5, for a load by that name to reach this clip. The last argument makes it
            // a streamed clip.
            Addressables.Register("MusicTrack" + i, AudioClip.Create("MusicTrack" + i, 120 * 44100, 2, 44100, true));
        }
    });

    private static GameObject SoundPlayerUI() => EngineLoop.CreatePrefab("SoundPlayerUIPrefab", root =>
    {
        MoustacheAudioSourceControl sound = root.AddComponent<MoustacheAudioSourceControl>();
        sound.Audio = root.AddComponent<AudioSource>();
        sound.Clips = new List<MoustacheAudioSourceControl.MoustacheAudioClip>();
        // These are 24 one-second mono clips (44100 samples at 44100 Hz), UISound0 to UISound23,
        // held directly by the control rather than loaded by key.
        for (int i = 0; i < 24; i++)
        {
            sound.Clips.Add(new MoustacheAudioSourceControl.MoustacheAudioClip { Clip = AudioClip.Create("UISound" + i, 44100, 1, 44100, false) });
        }
    });

    private static GameObject SoundPlayerPhysics() => EngineLoop.CreatePrefab("SoundPlayerPhysicsPrefab", root =>
    {
        MoustachePhysicsAudioControl physics = root.AddComponent<MoustachePhysicsAudioControl>();
        physics.PhysicsAudioSource = root.AddComponent<AudioSource>();
        physics.LoopAudioSource = root.AddComponent<AudioSource>();
        physics.FadeControl = root.AddComponent<MoustacheAudioFade>();
        // Only the loop source is faded, so one-shot sounds on PhysicsAudioSource stay outside the
        // fade.
        physics.FadeControl.Audio = new[] { physics.LoopAudioSource };
        // Loops: 0 Spin ring, 1 Pocket rake; others: 0 rake drop, 1 ball hit, 2 border, 3 pocket bottom, 4 pocket rubber,
        // 5 polarity switch.
        physics.LoopClips = new List<MoustacheAudioSourceControl.MoustacheAudioClip>();
        for (int i = 0; i < 2; i++)
        {
            // 441000 samples at 44100 Hz make each loop ten seconds of stereo, played at half
            // volume.
            physics.LoopClips.Add(new MoustacheAudioSourceControl.MoustacheAudioClip { Clip = AudioClip.Create("TableLoop" + i, 441000, 2, 44100, false), Volume = 0.5f });
        }
        physics.OtherClips = new List<MoustacheAudioSourceControl.MoustacheAudioClip>();
        for (int i = 0; i < 6; i++)
        {
            // 22050 samples at 44100 Hz make half-second mono clips, played at volume 0.8.
            physics.OtherClips.Add(new MoustacheAudioSourceControl.MoustacheAudioClip { Clip = AudioClip.Create("PhysicsSound" + i, 22050, 1, 44100, false), Volume = 0.8f });
        }
    });

    // A shooter's decoration, carrying its *_<ID> script.
    private static GameObject Decoration(string shooterId) => EngineLoop.CreatePrefab(shooterId + "_Additional", root =>
    {
        // The type is looked up by the full name DecorationScript returns, in the same assembly
        // that method searched.
        System.Type script = typeof(Persist).Assembly.GetType(DecorationScript(shooterId));
        if (script != null)
        {
            // The shader sharing the shooter's name is passed on because some scripts need
            // properties declared on it.
            Decorate(root.AddComponent(script), Shader.Find(shooterId));
        }
    });

    // What each decoration script reads: its materials and transforms, audio source, particle system, and the
    // properties of the shooter material's shader (the material "<ID>" has the shader of that name).
    private static void Decorate(Component script, Shader shooterShader)
    {
        // Only these five script types get setup, and any other decoration script is left as
        // added.
        switch (script)
        {
            case Animation_6TZNT eye:
                Shader palantir = Shader.Find("6TZNT_Ring");
                palantir.DeclareProperty("_SizeAndOffset", UnityEngine.Rendering.ShaderPropertyType.Vector);
                palantir.DeclareProperty("_RingRadius", UnityEngine.Rendering.ShaderPropertyType.Float);
                palantir.DeclareProperty("_FlameRadius", UnityEngine.Rendering.ShaderPropertyType.Float);
                // The ring and eye materials share the one 6TZNT_Ring shader, whose three
                // properties are declared first. Only the eye material is given a _SizeAndOffset
                // value.
                eye.RingMaterial = new Material(palantir) { name = "6TZNT_Ring" };
                eye.EyeMaterial = new Material(palantir) { name = "6TZNT_Eye" };
                eye.EyeMaterial.SetVector("_SizeAndOffset", new Vector4(0.07f, 0.5f, 0f, 0f));
                eye.RingTransform = new GameObject("Ring").transform;
                // The ring is parented under the decoration's root so it moves with it.
                eye.RingTransform.SetParent(script.transform);
                break;
            case AudioSource_V1C6O snore:
                shooterShader.DeclareProperty("_HelperTime", UnityEngine.Rendering.ShaderPropertyType.Float);
                // A second AudioSource on the same object holds a looping four-second mono clip (4
                // * 44100 samples) and starts disabled.
                snore.HelperAudioSource = script.gameObject.AddComponent<AudioSource>();
                snore.HelperAudioSource.clip = AudioClip.Create("Snoring", 4 * 44100, 1, 44100, false);
                snore.HelperAudioSource.loop = true;
                snore.HelperAudioSource.enabled = false;
                break;
            case Flash_K759O:
                shooterShader.DeclareProperty("FlashState", UnityEngine.Rendering.ShaderPropertyType.Float);
                break;
            case GoldenTicket_8RIA7 ticket:
                ticket.ProgressDuration = 0.5f;
                break;
            case Suds_KXNH9:
                script.gameObject.AddComponent<ParticleSystem>();
                break;
        }
    }

    /// <summary>
    /// Returns the full name of the first type, in GetTypes order, whose simple name ends in an
    /// underscore plus the id. For example, id V1C6O matches AudioSource_V1C6O but not a type named
    /// X_AV1C6O. The result is null when nothing matches.
    /// </summary>
    private static string DecorationScript(string shooterId)
    {
        foreach (System.Type type in typeof(Persist).Assembly.GetTypes())
        {
            if (type.Name.EndsWith("_" + shooterId))
            {
                return type.FullName;
            }
        }
        return null;
    }
}

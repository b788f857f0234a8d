// Stand-in for the Unity engine: keyboard and mouse state, set by the host (the start program or a test).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace,
        Escape,
        Space,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        F1,
        LeftShift,
        LeftControl,
        LeftAlt,
        Mouse0
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool touchSupported { get; set; }

        // Host side: a key or the mouse button (Mouse0) goes down or up before the next frame.
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key))
            {
                released.Add(key);
            }
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            released.Clear();
        }

        internal static void ResetInput()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static bool GetKeyUp(KeyCode key) => released.Contains(key);

        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => released.Contains(KeyCode.Mouse0 + button);
    }

    public struct FrameTiming
    {
        public double cpuFrameTime;
        public double gpuFrameTime;
    }

    // Reports the frame times of the loop; the host may set them (a fast or a slow machine).
    public static class FrameTimingManager
    {
        private static readonly List<FrameTiming> frames = new List<FrameTiming>();

        // When set, every frame reports these milliseconds instead of the loop's own frame time.
        public static double? HostCpuFrameTime { get; set; }

        public static double? HostGpuFrameTime { get; set; }

        internal static void RecordFrame(float seconds)
        {
            frames.Insert(0, new FrameTiming { cpuFrameTime = HostCpuFrameTime ?? seconds * 1000.0, gpuFrameTime = HostGpuFrameTime ?? seconds * 1000.0 });
            if (frames.Count > 256)
            {
                frames.RemoveAt(frames.Count - 1);
            }
        }

        public static void CaptureFrameTimings()
        {
        }

        public static uint GetLatestTimings(uint numFrames, FrameTiming[] timings)
        {
            uint count = (uint)System.Math.Min(numFrames, System.Math.Min(frames.Count, timings?.Length ?? 0));
            for (int i = 0; i < count; i++)
            {
                timings[i] = frames[i];
            }
            return count;
        }
    }
}

// Stand-in for the Unity engine: renderers that keep their materials, sprite, colours and line points (they draw nothing).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // One material per slot; owned[i] is true once slot i holds this renderer's own instance.
        private Material[] slots = new Material[0];
        private bool[] owned = new bool[0];

        // A renderer is a component with its own enabled flag (not a Behaviour).
        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => slots.Length > 0 ? slots[0] : null;
            set => SetFirst(value, false);
        }

        // Like Unity: the first read copies the shared material into an instance that this renderer keeps.
        public Material material
        {
            get => Instance(0);
            set => SetFirst(value, true);
        }

        public Material[] sharedMaterials
        {
            get => (Material[])slots.Clone();
            set => SetAll(value, false);
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])slots.Clone();
            }
            set => SetAll(value, true);
        }

        private Material Instance(int index)
        {
            if (index >= slots.Length)
            {
                return null;
            }
            if (!owned[index] && slots[index] != null)
            {
                slots[index] = new Material(slots[index]) { name = slots[index].name + " (Instance)" };
                owned[index] = true;
            }
            return slots[index];
        }

        private void SetFirst(Material value, bool isInstance)
        {
            if (slots.Length == 0)
            {
                slots = new Material[1];
                owned = new bool[1];
            }
            slots[0] = value;
            owned[0] = isInstance;
        }

        private void SetAll(Material[] value, bool areInstances)
        {
            slots = value != null ? (Material[])value.Clone() : new Material[0];
            owned = new bool[slots.Length];
            for (int i = 0; i < owned.Length; i++)
            {
                owned[i] = areInstances;
            }
        }

        // The copy shares the materials as its shared materials, and makes its own instances when asked.
        internal override void OnCloned(Func<object, object> remap)
        {
            slots = (Material[])slots.Clone();
            owned = new bool[slots.Length];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        // A new line renderer has two points, as in Unity.
        private Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        private Color start = Color.white;
        private Color end = Color.white;
        private Gradient gradient;

        // Sets the first positionCount points (a longer array's extra points are left out, as in Unity).
        public void SetPositions(Vector3[] newPositions) => Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));

        public Color startColor
        {
            get => start;
            set
            {
                start = value;
                gradient = null;
            }
        }

        public Color endColor
        {
            get => end;
            set
            {
                end = value;
                gradient = null;
            }
        }

        // Setting a gradient also sets the start and end colours; setting either colour replaces the gradient by a two-key one.
        public Gradient colorGradient
        {
            get
            {
                if (gradient != null)
                {
                    return gradient;
                }
                Gradient made = new Gradient();
                made.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) }, new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
                return made;
            }
            set
            {
                gradient = value;
                if (value != null)
                {
                    start = value.Evaluate(0f);
                    end = value.Evaluate(1f);
                }
            }
        }

        internal override void OnCloned(Func<object, object> remap)
        {
            base.OnCloned(remap);
            positions = (Vector3[])positions.Clone();
        }
    }
}

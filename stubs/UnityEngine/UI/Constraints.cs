// Stand-in for the Unity engine: PositionConstraint keeps its sources and settings, and while active moves its object.
using System;
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }

        public float weight { get; set; }
    }

    public sealed class PositionConstraint : Behaviour
    {
        private List<ConstraintSource> sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }

        public float weight { get; set; } = 1f;

        public Vector3 translationOffset { get; set; }

        public ConstraintSource GetSource(int index) => sources[index];

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        // As in Unity, an active constraint moves its object to its sources' weighted position plus the offset (the engine
        // loop calls this after LateUpdate).
        internal void Apply()
        {
            Vector3 sum = Vector3.zero;
            float total = 0f;
            foreach (ConstraintSource s in sources)
            {
                if (s.sourceTransform != null)
                {
                    sum += s.sourceTransform.position * s.weight;
                    total += s.weight;
                }
            }
            if (constraintActive && isActiveAndEnabled && total > 0f)
            {
                transform.position = Vector3.Lerp(transform.position, sum / total + translationOffset, weight);
            }
        }

        // A copy made by Instantiate gets its own list; sources inside the copied hierarchy point at their copies.
        internal override void OnCloned(Func<object, object> remap)
        {
            List<ConstraintSource> copy = new List<ConstraintSource>(sources.Count);
            foreach (ConstraintSource s in sources)
            {
                copy.Add(new ConstraintSource { sourceTransform = remap(s.sourceTransform) as Transform, weight = s.weight });
            }
            sources = copy;
        }
    }
}

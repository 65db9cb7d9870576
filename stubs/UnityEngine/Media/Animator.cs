// Stand-in for Unity's Animator, its controller types and animation events: store the parameters, IK goals and states that are set and give them back; nothing is animated, but a played clip's events reach the behaviours on the animator's object at their times, and each frame's IK pass calls their OnAnimatorIK.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1
    }

    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3
    }

    public enum AvatarIKHint
    {
        LeftElbow = 2,
        RightElbow = 3
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Object
    {
        // Settable in the stand-in: the start gives its clips their lengths.
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt)
        {
            AnimationEvent[] list = events;
            Array.Resize(ref list, list.Length + 1);
            list[list.Length - 1] = evt;
            events = list;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        // Settable in the stand-in: the start gives the controller its clips.
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<int, string> playedStates = new Dictionary<int, string>();
        private readonly Dictionary<AvatarIKGoal, IKTarget> goals = new Dictionary<AvatarIKGoal, IKTarget>();
        private readonly Dictionary<AvatarIKHint, IKTarget> hints = new Dictionary<AvatarIKHint, IKTarget>();
        private static readonly List<Animator> scheduled = new List<Animator>();
        private readonly List<(int layer, float at, string function)> pending = new List<(int, float, string)>();
        private Vector3 lookAtPosition;
        private float lookAtWeight;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; }

        public void SetFloat(string name, float value)
        {
            // Any name is stored and given back here, so a typo or a parameter the controller
            // lacks goes unnoticed, and a name never set reads as 0 or false with no message;
            // Unity keeps only the parameters its controller defines and warns about any other
            // name.
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
        }

        public int GetInteger(string name)
        {
            return integers.TryGetValue(name, out int value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool value) && value;
        }

        // A trigger is a bool that stays set until reset.
        public void SetTrigger(string name)
        {
            bools[name] = true;
        }

        public void ResetTrigger(string name)
        {
            bools[name] = false;
        }

        // The state is the clip of that name; its events are due at their times (scaled by speed), replacing those pending on the layer.
        public void Play(string stateName, int layer = -1)
        {
            // Layer -1 is kept here as a key of its own, where Unity plays the state on the first
            // layer that has it; a name with no matching clip is dropped quietly, where Unity logs
            // that the state could not be found.
            playedStates[layer] = stateName;
            pending.RemoveAll(e => e.layer == layer);
            AnimationClip clip = runtimeAnimatorController == null ? null : Array.Find(runtimeAnimatorController.animationClips, c => c.name == stateName);
            if (clip == null || speed <= 0f)
            {
                return;
            }
            foreach (AnimationEvent e in clip.events)
            {
                pending.Add((layer, Time.time + e.time / speed, e.functionName));
            }
            if (pending.Count > 0 && !scheduled.Contains(this))
            {
                scheduled.Add(this);
            }
        }

        // Stand-in only, called by the frame loop after Update: each due event calls the method of that name (no parameter) on the
        // behaviours of the animator's object; an animator that is off or gone drops its events.
        internal static void SendDueEvents()
        {
            foreach (Animator animator in scheduled.ToArray())
            {
                foreach (var e in animator.pending.ToArray())
                {
                    if (animator.isDestroyed || !animator.isActiveAndEnabled)
                    {
                        animator.pending.Clear();
                    }
                    else if (e.at <= Time.time && animator.pending.Remove(e))
                    {
                        animator.Send(e.function);
                    }
                }
                if (animator.pending.Count == 0)
                {
                    scheduled.Remove(animator);
                }
            }
        }

        // Stand-in only, called by the frame loop after the animation events: the IK pass of the base layer (as Unity runs it for a layer
        // with IK on) calls OnAnimatorIK(0) on the behaviours of each active animator's object.
        internal static void RunIKPass()
        {
            foreach (MonoBehaviour mb in EngineHost.behaviours.ToArray())
            {
                if (mb.live && mb.started && !mb.isDestroyed && EngineHost.Receives(mb, EngineHost.Message.OnAnimatorIK))
                {
                    Animator animator = mb.GetComponent<Animator>();
                    if (animator != null && animator.isActiveAndEnabled)
                    {
                        EngineHost.Send(mb, EngineHost.Message.OnAnimatorIK, 0);
                    }
                }
            }
        }

        private void Send(string function)
        {
            bool received = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                for (Type t = mb.GetType(); t != typeof(MonoBehaviour) && !mb.isDestroyed; t = t.BaseType)
                {
                    MethodInfo method = t.GetMethod(function, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (method != null)
                    {
                        received = true;
                        try
                        {
                            method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                        }
                        catch (Exception ex)
                        {
                            EngineHost.ReportException(ex);
                        }
                        break;
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("AnimationEvent '" + function + "' on " + name + " has no receiver");
            }
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
            this.lookAtPosition = lookAtPosition;
        }

        public void SetLookAtWeight(float weight)
        {
            lookAtWeight = weight;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
            Goal(goal).position = goalPosition;
        }

        public Vector3 GetIKPosition(AvatarIKGoal goal)
        {
            return Goal(goal).position;
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
            Goal(goal).rotation = goalRotation;
        }

        public Quaternion GetIKRotation(AvatarIKGoal goal)
        {
            return Goal(goal).rotation;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
            Goal(goal).positionWeight = value;
        }

        public float GetIKPositionWeight(AvatarIKGoal goal)
        {
            return Goal(goal).positionWeight;
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
            Goal(goal).rotationWeight = value;
        }

        public float GetIKRotationWeight(AvatarIKGoal goal)
        {
            return Goal(goal).rotationWeight;
        }

        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition)
        {
            Hint(hint).position = hintPosition;
        }

        public Vector3 GetIKHintPosition(AvatarIKHint hint)
        {
            return Hint(hint).position;
        }

        public void SetIKHintPositionWeight(AvatarIKHint hint, float value)
        {
            Hint(hint).positionWeight = value;
        }

        public float GetIKHintPositionWeight(AvatarIKHint hint)
        {
            return Hint(hint).positionWeight;
        }

        private IKTarget Goal(AvatarIKGoal goal)
        {
            if (!goals.TryGetValue(goal, out IKTarget target))
            {
                target = new IKTarget();
                goals[goal] = target;
            }
            return target;
        }

        private IKTarget Hint(AvatarIKHint hint)
        {
            if (!hints.TryGetValue(hint, out IKTarget target))
            {
                target = new IKTarget();
                hints[hint] = target;
            }
            return target;
        }

        private sealed class IKTarget
        {
            public Vector3 position;
            public Quaternion rotation = Quaternion.identity;
            public float positionWeight;
            public float rotationWeight;
        }
    }
}

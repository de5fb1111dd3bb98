// Part of the Unity engine stand-in: Animator, a plain stand-in without animation clips: it keeps the state played and the parameters set; no clip runs, so no animation event is called.
// An animator given a RuntimeAnimatorController (the stand-in of a controller asset: its states, each played while its bool
// parameter is set, a loop of it lasting its length) plays those states frame by frame and calls their state machine behaviours.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int _shortNameHash;
        private readonly int _fullPathHash;
        private readonly float _normalizedTime;
        private readonly float _length;

        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime, float length)
        {
            _shortNameHash = shortNameHash;
            _fullPathHash = fullPathHash;
            _normalizedTime = normalizedTime;
            _length = length;
        }

        public int shortNameHash
        {
            get { return _shortNameHash; }
        }

        public int fullPathHash
        {
            get { return _fullPathHash; }
        }

        public float normalizedTime
        {
            get { return _normalizedTime; }
        }

        // The clip's length: 0, as no clip is loaded.
        public float length
        {
            get { return _length; }
        }

        // As in Unity: the short name or the full path ("Base Layer.Name") of the current state.
        public bool IsName(string name)
        {
            var hash = Animator.StringToHash(name);
            return hash != 0 && (hash == _shortNameHash || hash == _fullPathHash);
        }
    }

    public class Animator : Behaviour
    {
        private static readonly uint[] Crc32Table = BuildCrc32Table();

        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly HashSet<int> _triggers = new HashSet<int>();
        private int _stateHash;
        private int _statePathHash;
        private double _time;
        private RuntimeAnimatorController _controller;
        private RuntimeAnimatorController.State _state;
        private float _stateTime;
        private readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> _behaviours =
            new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set { _controller = value; }
        }

        // Unity hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            if (name == null)
            {
                return 0;
            }
            var crc = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name))
            {
                crc = Crc32Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        private static uint[] BuildCrc32Table()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var c = i;
                for (var k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        // The state becomes the current one (a name with a layer path is kept as the full path).
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stateName == null)
            {
                return;
            }
            var dot = stateName.LastIndexOf('.');
            var shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
            var fullPath = dot >= 0 ? stateName : "Base Layer." + stateName;
            _stateHash = StringToHash(shortName);
            _statePathHash = StringToHash(fullPath);
        }

        public void Play(int stateNameHash)
        {
            _stateHash = stateNameHash;
            _statePathHash = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (_state != null)
            {
                return new AnimatorStateInfo(_stateHash, _statePathHash, _stateTime / _state.length, _state.length);
            }
            return new AnimatorStateInfo(_stateHash, _statePathHash, 0f, 0f);
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            _bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return _bools.TryGetValue(id, out value) && value;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            _triggers.Add(id);
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(StringToHash(name));
        }

        public void SetTime(double time)
        {
            _time = time;
        }

        public double GetTime()
        {
            return _time;
        }

        // Once a frame, after the scripts' Update and coroutines: the animators of active objects play their controller's states.
        internal static void RunFrame(float deltaTime)
        {
            foreach (Object o in PlayerLoop.FindObjects(typeof(Animator), false))
            {
                Animator animator = (Animator)o;
                if (animator._controller != null && animator.enabledValue)
                {
                    Lifecycle.Guard(() => animator.Advance(deltaTime * animator.speed));
                }
            }
        }

        // The first state whose bool is set plays (else the one without a bool); a change of state exits the old one and
        // enters the new one, as Unity's transitions do; the state playing is updated every frame.
        private void Advance(float deltaTime)
        {
            _time += deltaTime;
            RuntimeAnimatorController.State next = null;
            foreach (RuntimeAnimatorController.State state in _controller.states)
            {
                if (state.condition == null ? next == null : GetBool(state.condition))
                {
                    next = state;
                    if (state.condition != null)
                    {
                        break;
                    }
                }
            }
            if (next != _state)
            {
                if (_state != null)
                {
                    Call(_state, (b, info) => b.OnStateExit(this, info, 0));
                }
                _state = next;
                _stateTime = 0f;
                if (_state == null)
                {
                    return;
                }
                Play(_state.name);
                Call(_state, (b, info) => b.OnStateEnter(this, info, 0));
                return;
            }
            if (_state != null)
            {
                _stateTime += deltaTime;
                Call(_state, (b, info) => b.OnStateUpdate(this, info, 0));
            }
        }

        // Each animator has its own instances of a state's behaviours, as in Unity.
        private void Call(RuntimeAnimatorController.State state, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            StateMachineBehaviour[] behaviours;
            if (!_behaviours.TryGetValue(state, out behaviours))
            {
                behaviours = Array.ConvertAll(state.behaviours, t => (StateMachineBehaviour)Activator.CreateInstance(t));
                _behaviours[state] = behaviours;
            }
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour behaviour in behaviours)
            {
                call(behaviour, info);
            }
        }
    }

    // Stand-in of an animator controller asset (built by a scene): its states in order, each with the bool parameter that
    // plays it (null: the state played when no other is), the seconds a loop of its clip lasts and its behaviours' types.
    public class RuntimeAnimatorController : Object
    {
        public sealed class State
        {
            public string name;
            public string condition;
            public float length;
            public Type[] behaviours;
        }

        public readonly List<State> states = new List<State>();

        public RuntimeAnimatorController AddState(string name, string condition, float length, params Type[] behaviours)
        {
            states.Add(new State { name = name, condition = condition, length = length, behaviours = behaviours });
            return this;
        }
    }

    // Behaviours of animator states, called by an animator playing its controller's states.
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public sealed class AnimationEvent
    {
        public AnimationEvent()
        {
        }

        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public float time { get; set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
    }
}

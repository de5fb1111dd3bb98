// Part of the Unity engine stand-in: Animator, a plain stand-in without animation clips: it keeps the state played and the parameters set; no clip runs, so no state machine behaviour or animation event is called.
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

        public float speed { get; set; } = 1f;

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
    }

    // Behaviours of animator states; the stand-in Animator has no states that would call them.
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

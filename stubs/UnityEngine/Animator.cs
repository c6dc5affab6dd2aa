// Stand-in for Unity: the animator keeps the parameters that the host declares, as a controller
// asset would, and stores what the scripts set; clips are a name and a length; audio has no device.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool applyRootMotion;
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];

        public void SetTrigger(string name) => values[name] = true;
        public void SetBool(string name, bool value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInteger(string name, int value) => values[name] = value;
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public enum AnimatorControllerParameterType { Float, Int, Bool, Trigger }

    public class AnimationClip : Object
    {
        public float length;
    }

    /// <summary>Plays while its object is active; there is no sound device.</summary>
    public class AudioSource : Behaviour { }
}

// Stand-in for Unity's Input System package: the keys the scripts read, held as the host says.
using System;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        public readonly KeyControl aKey = new KeyControl(), dKey = new KeyControl(), wKey = new KeyControl();
        public readonly KeyControl jKey = new KeyControl(), kKey = new KeyControl();
        public readonly KeyControl leftShiftKey = new KeyControl(), rightShiftKey = new KeyControl();
        public readonly KeyControl leftArrowKey = new KeyControl(), rightArrowKey = new KeyControl(), upArrowKey = new KeyControl();

        /// <summary>This frame's state: the named keys are held, the others are not.</summary>
        internal void Hold(string[] keys)
        {
            var fields = GetType().GetFields();
            string unknown = keys.FirstOrDefault(k => fields.All(f => f.Name != k + "Key"));
            if (unknown != null) throw new ArgumentException($"no key '{unknown}'");
            foreach (var field in fields)
            {
                KeyControl key = (KeyControl)field.GetValue(this);
                key.wasPressedThisFrame = !key.isPressed && keys.Contains(field.Name[..^3]);
                key.isPressed = keys.Contains(field.Name[..^3]);
            }
        }
    }

    public class KeyControl
    {
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame { get; internal set; }
    }
}

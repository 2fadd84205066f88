// Stand-in for the Unity Input System package (not Unity itself): actions whose values the host
// sets for one frame.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        private static readonly Dictionary<string, List<InputAction>> all = new Dictionary<string, List<InputAction>>();
        private static readonly Dictionary<string, (Vector2 value, bool pressed)> queued = new Dictionary<string, (Vector2, bool)>();

        private Vector2 value;
        private bool pressed;

        public InputAction(string name)
        {
            if (!all.ContainsKey(name))
            {
                all[name] = new List<InputAction>();
            }
            all[name].Add(this);
        }

        private bool enabled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            // Always boxes a Vector2, so ReadValue with any other TValue, such as float, throws
            // InvalidCastException here, unlike the Input System, which reads the value in the
            // bound control's own type.
            return (TValue)(object)(enabled ? value : Vector2.zero);
        }

        public bool WasPressedThisFrame()
        {
            return enabled && pressed;
        }

        internal static void Queue(string name, Vector2 value, bool pressed)
        {
            queued[name] = (value, pressed);
        }

        internal static void NextFrame()
        {
            foreach (KeyValuePair<string, List<InputAction>> kv in all)
            {
                queued.TryGetValue(kv.Key, out (Vector2 value, bool pressed) q);
                foreach (InputAction action in kv.Value)
                {
                    action.value = q.value;
                    action.pressed = q.pressed;
                }
            }
            queued.Clear();
        }

        internal static void ClearAll()
        {
            all.Clear();
            queued.Clear();
        }
    }

    public sealed class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            return new InputActionReference { action = action };
        }
    }
}

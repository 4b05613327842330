// Stand-ins for Unity UI (UnityEngine.UI, UnityEngine.Events), TextMeshPro (TMPro) and the Input System
// (UnityEngine.InputSystem): each widget holds its state; nothing is drawn. A click is the example's call of
// Button.onClick.Invoke or a flip of Toggle.isOn; the keyboard is the engine stand-in's one keyboard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            foreach (var call in calls.ToList()) call();
        }

        // A copy whose calls on the copied object's components go to the copy's own components.
        internal UnityEvent Copy(Func<object, object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.calls = calls.Select(c => c.Target is Object target
                ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), remap(target), c.Method)
                : c).ToList();
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new();
        public class ButtonClickedEvent : Events.UnityEvent { }
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";
        public bool IsActive() => enabled && gameObject.activeInHierarchy;
        public void Select() { }
        public void ActivateInputField() { }
        public void DeactivateInputField() { }
    }
}

namespace UnityEngine.InputSystem
{
    public class KeyControl
    {
        readonly KeyCode key;
        internal KeyControl(KeyCode key) { this.key = key; }
        public bool isPressed => Input.held.Contains(key);
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new();
        public KeyControl aKey = new(KeyCode.A), dKey = new(KeyCode.D), spaceKey = new(KeyCode.Space),
            iKey = new(KeyCode.I), jKey = new(KeyCode.J), kKey = new(KeyCode.K), lKey = new(KeyCode.L),
            oKey = new(KeyCode.O), uKey = new(KeyCode.U), pKey = new(KeyCode.P);
    }
}

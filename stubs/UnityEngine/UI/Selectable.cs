// Stand-in for Unity's UI Selectable, Button and Toggle: interactable state that respects parent
// CanvasGroups, Button.onClick, Toggle.isOn with onValueChanged. Press() on Button and Toggle is not
// Unity's: it is the touch the host and tests give, clicking only when Unity's input would.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        public virtual bool IsInteractable() => interactable && GroupsAllow(group => group.interactable);

        // Walks up the parents' CanvasGroups as Unity does: disabled groups are skipped, and a group
        // that ignores parent groups ends the walk.
        private bool GroupsAllow(Func<CanvasGroup, bool> allows)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                bool last = false;
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !allows(group))
                    {
                        return false;
                    }
                    last |= group.ignoreParentGroups;
                }
                if (last)
                {
                    break;
                }
            }
            return true;
        }

        // Not Unity's: whether a touch reaches it and clicks (active and enabled, interactable, and
        // no CanvasGroup above blocks raycasts).
        protected bool CanBePressed() => isActiveAndEnabled && IsInteractable() && GroupsAllow(group => group.blocksRaycasts);
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
            set => _onClick = value;
        }

        // Not Unity's: the host's and tests' touch. Invokes onClick when Unity would turn a touch
        // into a click; returns whether it did.
        public bool Press()
        {
            if (!CanBePressed())
            {
                return false;
            }
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        private bool _isOn;

        // Setting a new value fires onValueChanged with it.
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        // Not Unity's: the host's and tests' touch. Flips isOn when Unity would turn a touch into a
        // click; returns whether it did.
        public bool Press()
        {
            if (!CanBePressed())
            {
                return false;
            }
            isOn = !isOn;
            return true;
        }
    }
}

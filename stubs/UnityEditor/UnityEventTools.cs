// Stand-in for Unity's editor UnityEditor.Events.UnityEventTools: adds persistent listeners to an
// event, which is how the inspector wires a button to a method of a component. The host's scene
// set-up uses it in place of the inspector.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) =>
            unityEvent.AddPersistentCall(call, false);

        // A method without parameters on an event of any kind; it is called without the argument.
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) =>
            unityEvent.AddPersistentCall(call, false);
    }
}

// Stand-in for the native dialog plugin (TheNextFlow): an alert dialog stays open with its yes/no
// callbacks until the host or a test answers it.
using System;
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        private static Action _onAccept;
        private static Action _onCancel;

        static MobileNativePopups()
        {
            Engine.Reset += () =>
            {
                _onAccept = null;
                _onCancel = null;
                IsDialogOpen = false;
            };
        }

        // Host/test-facing: whether a dialog waits for an answer.
        public static bool IsDialogOpen { get; private set; }

        public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel)
        {
            _onAccept = onAccept;
            _onCancel = onCancel;
            IsDialogOpen = true;
            Debug.Log("[Dialog] " + title + ": " + message + " [" + accept + " / " + cancel + "]");
        }

        // Host/test-facing: answers the open dialog with yes or no.
        public static void Answer(bool yes)
        {
            if (!IsDialogOpen)
            {
                return;
            }
            var callback = yes ? _onAccept : _onCancel;
            _onAccept = null;
            _onCancel = null;
            IsDialogOpen = false;
            callback?.Invoke();
        }
    }
}

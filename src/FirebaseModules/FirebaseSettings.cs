/*
 * Asset holding the fetch interval and the cache-expiration parts that the Firebase manager reads.
 */
using EditorExtensions.Attributes;
using UnityEngine;

namespace FirebaseModules
{
    [CreateAssetMenu(fileName = "firebaseSettings_", menuName = "Firebase Settings")]
    public class FirebaseSettings : ScriptableObject
    {
        [FoldOutStart("Fetch delay", 5)]
        [Tooltip("How often request should be sent to update values. Minimum is hardcoded by SDK is 12 minutes. Default is 15 just in case.")]
        public int FetchEachXMinutes = 15;
        [Tooltip("Update rate for fetch requests in development build")]
        [FoldOutEnd]
        public int FetchEachXSecondsDebug = 10;

        [FoldOutStart("Cache expiration", 5)]
        public int RefreshHours = 12;
        public int RefreshMinutes;
        [FoldOutEnd]
        public int RefreshSeconds;
    }
}

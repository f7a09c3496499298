/*
 * Activates the Root object once after a delay, counted either in frames or in seconds, and does
 * nothing more if Root is unset.
 */
using System.Collections;
using UnityEngine;

namespace Utility
{
    public class AutoShow : MonoBehaviour
    {
        [SerializeField]
        private bool _useFrame;
        
        public GameObject Root;

        [SerializeField]
        private int _frameCount = 10;
        
        [Tooltip("In seconds")]
        public float ShowAfter = 5f;

        private IEnumerator Start()
        {
            if (_useFrame)
            {
                // The count runs down to -1, so the default 10 waits 11 frames, and the field is
                // left at -1 afterward.
                while(_frameCount >= 0)
                {
                    yield return null;
                    _frameCount--;
                }
            }
            else
            {
                yield return new WaitForSeconds(ShowAfter);
            }

            if (Root != null)
            {
                Root.SetActive(true);
            }
        }
    }
}

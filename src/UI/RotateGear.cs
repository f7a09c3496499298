/*
 * Spins a UI element in a coroutine started in Awake, turning it clockwise by _rotateSpeed degrees
 * per second while IsActive is true. Clearing IsActive stops the turning but leaves the coroutine
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace UI
{
    public class RotateGear : MonoBehaviour
    {
        [SerializeField] private RectTransform _rt;
        
        [SerializeField, Range(0f, 180f)] private float _rotateSpeed = 20f;

        public bool IsActive = true;
        
        private void Awake()
        {
            // The loop starts only here. Deactivating the object stops the coroutine in Unity, and
            // it does not restart on enable unless LaunchProccess is called.
            LaunchProccess();
        }

        public void LaunchProccess()
        {
            // Each call starts an independent loop; with two loops running, the gear turns twice
            // as fast.
            StartCoroutine(Proccess());
        }
        
        private IEnumerator Proccess()
        {
            while(true)
            {
                if(IsActive)
                {
                    // The turn follows frame time: at 20°/s and 60 fps, each frame turns about
                    // 0.33°.
                    _rt.Rotate(Vector3.back * _rotateSpeed * Time.deltaTime);           
                }
                
                yield return null;
            }
        }

        private void OnValidate()
        {
            _rt = GetComponent<RectTransform>();
        }
    }
}

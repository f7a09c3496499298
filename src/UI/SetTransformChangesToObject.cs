/*
 * Every frame, each listed RectTransform that is active in the hierarchy has its X position mapped
 * to a fraction between 0 and 1 of a reference length. That fraction sets a Z rotation and a
 * vertical offset for the object's first child. The reference length is set only once, in Start,
 * as either the screen width or this object's rect width, so later resizes do not change it.
 * Rotation and movement each run only when their own flag is set.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using UnityEngine;

namespace UI
{
    public class SetTransformChangesToObject : MonoBehaviour
    {
        private RectTransform _rt;
        [SerializeField] private bool _useScreenWidth;
        [SerializeField] private bool _useGolbalPosition;

        private float _length;

        [FoldOutStart("Rotation Parameters", 5)]
        [SerializeField] private bool _changeRot;
        [SerializeField] private float _minAngle;
        [FoldOutEnd]
        [SerializeField] private float _maxAngle;

        [FoldOutStart("Moving Parameters", 5)]
        [SerializeField] private bool _changePos;
        [SerializeField] private float _offsetYmin;
        [FoldOutEnd]
        [SerializeField] private float _offsetYmax;
        
        [SerializeField] private List<RectTransform> _objectList = new List<RectTransform>();
        
        private void Start()
        {
            _rt = GetComponent<RectTransform>();

            if (_useScreenWidth) _length = Screen.width;
            else _length = _rt.rect.width;
        }
        
        private void Update()
        {
            _objectList.ForEach(_object =>
            {
                if (_object.gameObject.activeInHierarchy)
                {
                    Rotate(_object);
                    Move(_object);
                }
            });
        }

        private void Rotate(RectTransform objectRT)
        {
            if (!_changeRot) return;
            
            float movementInX = 0;
            
            if(!_useGolbalPosition) movementInX = objectRT.anchoredPosition.x;
            else movementInX = objectRT.position.x;
            
            // InverseLerp clamps, so an X at or beyond either end gives 0 or 1. With _length 1000
            // and X 250 the fraction is 0.25, and angles from -10 to 10 then give -5.
            float value = Mathf.InverseLerp(0, _length, movementInX);
            
            float angle = Mathf.Lerp(_minAngle, _maxAngle, value);
            
            objectRT.rotation = Quaternion.Euler(objectRT.rotation.x, objectRT.rotation.y, angle);
        }

        private void Move(RectTransform objectRT)
        {
            if (!_changePos) return;
            
            // Each listed object must have at least one child, and that child is the one moved.
            var childRT = objectRT.GetChild(0).GetComponent<RectTransform>();

            float movementInX = 0;
            // This always uses anchoredPosition, whatever the value of _useGolbalPosition, unlike
            // Rotate.
            movementInX = objectRT.anchoredPosition.x;
            
            float finalOffsetY = 0;
            
            float value = Mathf.InverseLerp(0, _length, movementInX);

            // Fractions strictly between 0.3 and 0.7 take _offsetYmin, and all others take
            // _offsetYmax. With _length 1000, X 500 gives 0.5 and uses the min, while X 300 gives
            // exactly 0.3 and uses the max.
            if (value > 0.3f && value < 0.7f)
            {
                finalOffsetY = _offsetYmin;
            }
            else
            {
                finalOffsetY = _offsetYmax;
            }
            
            childRT.anchoredPosition =
                new Vector2(childRT.anchoredPosition.x, finalOffsetY);
        }
    }
}

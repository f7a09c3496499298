/*
 * A pin light that flashes by switching its first child on and off, _blinkCount + 1 times per
 * Blink call, each lit for one frame or for _timeBetweenBlink seconds.
 */
using System.Collections;
using UnityEngine;

public class Pin : MonoBehaviour
{
    GameObject _lamp;

    [SerializeField] private bool _useCustomTimeForBlinking;
    [SerializeField] private int _blinkCount = 1;
    [SerializeField] private float _timeBetweenBlink = 0.1f;
    
    private void Awake() {
        _lamp = transform.GetChild(0).gameObject;
    }
    public void Blink() {
        StartCoroutine(BlinkCor());
    }

    IEnumerator BlinkCor() {
        int blinkCount = _blinkCount;
        // With the default _blinkCount of 1, the loop makes two passes.
        while (blinkCount>=0) {
            _lamp.SetActive(true);
            if(_useCustomTimeForBlinking) {
                yield return new WaitForSeconds(_timeBetweenBlink);
            } else {
                yield return null;
            }
            _lamp.SetActive(false);
            blinkCount--;
        }
    }
}

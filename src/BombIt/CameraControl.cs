/*
 * Drives a camera that follows the character's transform in every LateUpdate, easing position,
 * rotation and field of view toward a target built from the character's height above its start
 * point and the config of the current mode. Character state events choose the mode: Idle adds a
 * random floating offset, FlyUp and Launch use Shake, Reskin has its own config, and other states
 * fall to Normal. Every mode change goes through SetState, which ignores repeats and starts any
 * tween the new mode needs. The static coroutines reach the instance through _instance and disable
 * the component, so LateUpdate stops steering while they call UpdateNormal themselves.
 */
namespace BombIt {

    using System.Collections;
    using DG.Tweening;
    using UnityEngine;
    using TimeManagement;
    using UI;
    using UniRx;

    public class CameraControl : MonoBehaviour
    {
        /// <summary>
        /// Undefined is the starting mode, so the first SetState(Idle) in Awake is not dropped by
        /// the equality check in SetState.
        /// </summary>
        public enum Mode
        {
            Normal  = 0,
            Shake   = 1,
            Idle    = 2,
            Undefined = 3,
            Reskin = 4
        }

        [SerializeField]
        private float idleRndMin = 1;
        [SerializeField]
        private float idleRndMax = 3;
        [SerializeField]
        private float idleRadius;
        [SerializeField]
        private bool shake;
        [SerializeField]
        private float shakeRadius = 0.05f;

        public Mode mode = Mode.Undefined;

        public ModeConfig normalMode;
        public ModeConfig shakeMode;
        public ModeConfig idleMode;
        public ModeConfig reskinMode;

        [HideInInspector]
        public bool normalModeFodout;
        [HideInInspector]
        public bool shakeModeFodout;
        [HideInInspector]
        public bool idleModeFodout;
        [HideInInspector]
        public bool reskinModeFodout;

        private Vector3 shakeVec;
        private Vector3 idleLocalPos;
        /// <summary>
        /// Read from Character.Instance on each access, so the camera always follows whatever
        /// character instance is current.
        /// </summary>
        private Transform followTransform
        {
            get
            {
                return Character.Instance.GetTransform();
            }
        }
        private Transform camTr;
        private Camera cam;

        private Tweener idleTweener;
        private Vector3 camSpeed;
        private Vector3 startPlayerPos;

        /// <summary>
        /// Recomputed on every UpdateNormal call.
        /// </summary>
        float NormalizedHeight;
        float ZRotationAngle;
        float CameraDistance;
        Vector3 CamLocalPos;

        [SerializeField]
        private AnimationCurve curve;
        public float transitionTime;

        private static CameraControl _instance;

        private void Awake()
        {
            _instance = this;
            cam = GetComponent<Camera>();
            camTr = GetComponent<Transform>();
            camTr.rotation = Quaternion.Euler(normalMode.euler);
            idleTweener = null;
            SetState(Mode.Idle);
        }

        
        private void Start()
        {
            // The mode is already Idle from Awake, so this call normally returns at the equality
            // check in SetState.
            SetState(Mode.Idle);
            Character.OnStateChanged += OnSwitchState;

            // UpdateNormal measures the character's height from this position.
            startPlayerPos = Character.Instance.transform.position;

            // On a reward popup reset the camera jumps to the character's position, and the
            // smoothing in UpdateNormal pulls it back out. AddTo ties the subscription's lifetime
            // to this component.
            UI.RewardPopup.Reset.Subscribe(x => 
            {
                transform.position = Character.Instance.transform.position;
            }).AddTo(this);
        }

        private void OnDestroy()
        {
            // Removes the handler from the static event, so a destroyed camera gets no more state
            // changes.
            Character.OnStateChanged -= OnSwitchState;
        }

        public void SwitchToIdle()
        {
            SetState(Mode.Idle);
        }
        public void SwitchToNormal()
        {
            if (idleTweener != null)
            {
                // Kill without completing, so the OnComplete that re-arms the floater does not
                // run. The offset then eases back to zero over 3 s, and the mode stays Idle until
                // that finishes, so the offset keeps being applied. A mode taken meanwhile stays.
                idleTweener.Pause()
                .Kill();
                idleTweener = null;

                DOTween.To(() => idleLocalPos, a => idleLocalPos = a, Vector3.zero, 3f)
                .OnComplete(SetNormal);
            }
            else
            {
                SetState(Mode.Normal);
            }
        }

        private void SetNormal()
        {
            if (mode == Mode.Idle) SetState(Mode.Normal);
        }

        /// <summary>
        /// FlyUp and Launch both map to Shake, and any state not listed here maps to Normal.
        /// </summary>
        private void OnSwitchState(ECharacterState eCharacterState)
        {
            switch (eCharacterState)
            {
                case ECharacterState.Idle:
                {
                    SetState(Mode.Idle);
                    break;
                }
                case ECharacterState.FlyUp:
                {
                    SetState(Mode.Shake);
                    break;
                }
                case ECharacterState.Reskin:
                {
                    SetState(Mode.Reskin);
                    break;
                }
                case ECharacterState.Launch:
                {
                    SetState(Mode.Shake);
                    break;
                }
                default:
                {
                    SetState(Mode.Normal);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a temporary config whose damping starts at 1. Each frame it lerps that config's
        /// values from their own last values toward normalMode, so they converge faster than t
        /// alone suggests. The loop runs while transitionTime falls from 3 to 1.85, about 1.15 s of
        /// CustomTime, and t goes from curve(0) to about curve(0.383).
        /// </summary>
        private IEnumerator LaunchAnimation()
        {
            var tmp = ScriptableObject.CreateInstance<ModeConfig>();
            tmp.positionOffset = _instance.normalMode.positionOffset;
            tmp.euler = _instance.normalMode.euler;
            tmp.dumper = 1;
            tmp.rotDumper = 1;

            // Disabled so LateUpdate does not also move the camera while this loop drives
            // UpdateNormal.
            _instance.enabled = false;

            transitionTime = 3;
            while (transitionTime >= 1.85f)
            {
                var t = curve.Evaluate(1 - (transitionTime / 3));
                tmp.dumper = Mathf.Lerp(tmp.dumper, normalMode.dumper, t);
                tmp.rotDumper = Mathf.Lerp(tmp.rotDumper, normalMode.rotDumper, t);
                tmp.fovDumper = Mathf.Lerp(tmp.fovDumper, normalMode.fovDumper, t);
                tmp.fov = Mathf.Lerp(tmp.fov, normalMode.fov, t);
                _instance.UpdateNormal(tmp);
                transitionTime -= CustomTime.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            _instance.enabled = true;
        }

        /// <summary>
        /// A repeated mode returns at once, so the idle floater or the shake is not restarted. The
        /// mode becomes Shake even when the shake flag is off, and then only the shakeMode config
        /// applies. The shake tween is not stored: it keeps writing shakeVec after the mode
        /// changes, but only Shake mode adds that offset.
        /// </summary>
        private void SetState(Mode newMode)
        {
            if (newMode == mode) return;

            switch (newMode)
            {
                case Mode.Shake:
                    {
                        if (shake)
                        {
                            DOTween.Shake(() => shakeVec, a => shakeVec = a,
                                100, shakeRadius, 2, 45f, false, true);
                        }
                        break;
                    }
                case Mode.Idle:
                    {
                        SetupIdleFloater();
                        break;
                    }
            }

            mode = newMode;
        }

        private void SetupIdleFloater()
        {
            // Each leg moves to a random point within idleRadius over a random duration between
            // idleRndMin and idleRndMax. The floater re-arms itself only while the mode is still
            // Idle. A leg still running from an earlier Idle is killed, so one floater runs.
            idleTweener?.Kill();
            // The target offset is a random point within idleRadius of the character-following
            // position.
            var nextIdlePos = Random.insideUnitSphere * idleRadius;

            idleTweener = DOTween.To(() => idleLocalPos, a => idleLocalPos = a, nextIdlePos,
                Random.Range(idleRndMin, idleRndMax))
                .SetEase(Ease.InOutSine);


            idleTweener.OnComplete(() =>
            {
                idleTweener = null;
                if (mode == Mode.Idle)
                {
                    SetupIdleFloater();
                }
            });

        }

        /// <summary>
        /// Runs after the character has moved this frame. The Shake and Idle offsets are added
        /// after the smoothing, so the next frame's lerp starts from the offset position.
        /// </summary>
        private void LateUpdate()
        {
            switch (mode)
            {
                case Mode.Normal:
                    {
                        UpdateNormal(normalMode);
                        break;
                    }
                case Mode.Shake:
                    {
                        UpdateNormal(shakeMode);
                        // While time is paused, UpdateNormal returns early. Adding the offset
                        // anyway would push the camera further on every paused frame.
                        if (CustomTime.timeScale > 0) camTr.position += shakeVec;
                        break;
                    }
                case Mode.Idle:
                    {
                        UpdateNormal(idleMode);
                        if (CustomTime.timeScale > 0) camTr.position += idleLocalPos;
                        break;
                    }
                case Mode.Reskin:
                    {
                        UpdateNormal(reskinMode);
                        break;
                    }
            }
        }
        /// <summary>
        /// NormalizedHeight is the height above the start point divided by MaxCameraHight.
        /// Mathf.Lerp clamps it, so anything above the maximum uses the maximum angle and distance.
        /// The offset direction is Lerp(back, up, angle/90): 45° gives (0, 0.5, -0.5), which at
        /// distance 10 becomes (0, 5, -5) before positionOffset is added. Position, rotation and
        /// FOV then close a fraction of the remaining gap each frame, for example dumper 5 at 0.02
        /// s closes 10%.
        /// </summary>
        public void UpdateNormal(ModeConfig modeConfig, bool ignoreHeight = false)
        {
            if (followTransform == null)
            {
                Debug.LogWarning("followTransform == null");
                return;
            }
            // Paused time leaves the camera where it is.
            if (CustomTime.timeScale < float.Epsilon) return;


            NormalizedHeight = !ignoreHeight? Mathf.Abs(followTransform.position.y - startPlayerPos.y) / GameConstants.MaxCameraHight : 0;
            ZRotationAngle = Mathf.Lerp(GameConstants.MinCameraAgle, GameConstants.MaxCameraAgle, NormalizedHeight);
            CameraDistance = Mathf.Lerp(GameConstants.MinCameraDistance, GameConstants.MaxCameraDistance, NormalizedHeight);
            CamLocalPos = (Vector3.Lerp(Vector3.back, Vector3.up, ZRotationAngle/90)*CameraDistance) + modeConfig.positionOffset;

            camTr.position = Vector3.Lerp(camTr.position, followTransform.position + CamLocalPos, modeConfig.dumper * CustomTime.deltaTime);

            var targetDir = followTransform.position - camTr.position;

            // Looks at the character, then applies the mode's Euler offset on top.
            var rot = Quaternion.LookRotation(targetDir) * Quaternion.Euler(modeConfig.euler);

            camTr.localRotation = Quaternion.Lerp(camTr.localRotation, rot, modeConfig.rotDumper * CustomTime.deltaTime);
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, modeConfig.fov, modeConfig.fovDumper * CustomTime.deltaTime);
        }


        /// <summary>
        /// Holds the camera on normalMode's offset and angle for launchPreparationTime of
        /// CustomTime, with height ignored, so the minimum angle and distance apply. The damping is
        /// the distance between the normal and reskin offsets divided by that time: offsets 2 apart
        /// over 0.5 s give dumper 4. The FOV values of the temporary config are not set here.
        /// </summary>
        internal static IEnumerator TransitionToNormal(float launchPreparationTime)
        {
            float time = 0;            
            var tmp = ScriptableObject.CreateInstance<ModeConfig>();
            tmp.positionOffset = _instance.normalMode.positionOffset;
            tmp.euler = _instance.normalMode.euler;

            tmp.dumper = Vector3.Distance(tmp.positionOffset, _instance.reskinMode.positionOffset) / launchPreparationTime;
            _instance.enabled = false;

            while (time < launchPreparationTime)
            {
                _instance.UpdateNormal(tmp, true);
                yield return new WaitForEndOfFrame();
                // Time advances after the frame yield, so the first update runs before any time
                // has counted.
                time += CustomTime.deltaTime;
            }
            _instance.enabled = true;


            yield return null;
        }

        /// <summary>
        /// Passing false only clears the flag and leaves the mode as it is. If the mode is already
        /// Shake, SetState returns and no new shake tween starts.
        /// </summary>
        internal static void Shake(bool shake)
        {
            _instance.shake = shake;
            if(shake) _instance.SetState(Mode.Shake);
        }
    }
}

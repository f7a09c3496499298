/*
 * Drives the player character through one run. While the character is idle, a coroutine swings a
 * shared indicator (deltaX and multiplier). The first accepted tap freezes that indicator and
 * launches the body with a force and heading taken from it, and later taps throw pooled bombs.
 * Update turns rising flight into FlyDown and guards the height and side limits. A ground hit
 * switches to the ragdoll, and once the ragdoll settles in OnCollisionStay, GameDone reports the
 * distance and shows the reward popup; the RewardPopup.Reset signal returns to the start pose and
 * calls Start again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BzKovSoft.RagdollTemplate.Scripts.Charachter;
using BombItCore;
using DG.Tweening;
using EditorExtensions.Attributes;
using Pooling;
using PlayerControl;
using RuntimeSettings;
using SignalsFramework;
using Skins;
using Tutorial;
using UI;
using UI.Skins;
using UniRx;
using UnityEngine;
using Utility;

namespace BombIt
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CapsuleCollider))]
    [RequireComponent(typeof(RagdollController))]
    [RequireComponent(typeof(BzRagdoll))]
    [RequireComponent(typeof(BzThirdPersonRigid))]
    [RequireComponent(typeof(FloatingBonusSpawner))]
    public class Character : MonoBehaviour
    {
        /// <summary>
        /// Bombs left to throw. DropDown spends one per tap, Start refills it and GameDone empties
        /// it. At zero the arms are shown again and the held bomb is hidden.
        /// </summary>
        public int remainingTap = GameConstants.MaxTaps;
        private Vector3 launchDirection;

        [SerializeField] private Rigidbody rb;

        /// <summary>
        /// Writing this field directly skips the OnStateChanged event; only the State property
        /// notifies listeners.
        /// </summary>
        public ECharacterState state;
        private Coroutine gameDoneRoutine;
        /// <summary>
        /// Static, so handlers stay attached across instances. OnStateChangedLocal is added in
        /// Start and removed in OnDisable and in the reset handler.
        /// </summary>
        public static Action<ECharacterState> OnStateChanged;
        public static Action OnTouchToGround;
        private static Character _instance;

        /// <summary>
        /// Fired once at launch when the frozen indicator lies in the red zone. OrangeZone does the
        /// same for the orange zone. InRedZone fires each time the idle indicator enters the red
        /// zone.
        /// </summary>
        public static readonly Signal RedZone = new Signal();
        public static readonly Signal OrangeZone = new Signal();
        public static readonly Signal InRedZone = new Signal();

        public ECharacterState State
        {
            get => state;
            set
            {
                state = value;
                OnStateChanged?.Invoke(state);
            }
        }

        /// <summary>
        /// Awake assigns the field, so the scene search runs only when this is read before any
        /// Character has woken.
        /// </summary>
        public static Character Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<Character>();
                return _instance;
            }
        }

        /// <summary>
        /// Forward (z) progress of the ragdoll hips from the start position, or 0 without a hips
        /// transform; with a start z of 10 and the hips at z 85.5 it is 75.5.
        /// </summary>
        public float DistanceReached => bzRagdoll?.GetHipsTransform() == null
            ? 0
            : bzRagdoll.GetHipsTransform().position.z - startPosition.z;

        /// <summary>
        /// Launch power factor in [0,1]. It is the absolute cosine of the same phase whose sine is
        /// deltaX, so it is 1 at the centre of the swing and 0 at either end.
        /// </summary>
        public float multiplier;
        /// <summary>
        /// Average ragdoll velocity, copied every frame in Update. OnCollisionEnter uses it to
        /// decide whether an obstacle breaks and how fast the body rebounds.
        /// </summary>
        public Vector3 RBVelocity;
        public float RBMagnitude;
        /// <summary>
        /// Bones that each receive a trail effect on a perfect launch.
        /// </summary>
        private readonly List<HumanBodyBones> _bones = new List<HumanBodyBones>
        {
            HumanBodyBones.LeftFoot,
            HumanBodyBones.LeftHand,
            HumanBodyBones.RightFoot,
            HumanBodyBones.RightHand
        };

        private Vector3 startPosition;

        private float launchPower;
        private float obstacleVelocityMultiplier;
        private float obstacleVelocityPower;
        /// <summary>
        /// Static reskin flag that Start hands to Reskin, so a mode set before the character
        /// starts, or before a reset, is applied when Start runs.
        /// </summary>
        private static bool _reskin;
        private Coroutine launchRoutine;

        /// <summary>
        /// False while a new-skin popup is open; GameDone waits for it to become true before
        /// showing the reward.
        /// </summary>
        private bool _skinPopUpClosing = true;

        [SerializeField] private BzRagdoll _bzRagdoll;
        [SerializeField] private BzThirdPersonRigid _bzThirdPersonRigid;

        [SerializeField] internal RagdollController ragdollController;


        private float DistanceToIncome;
        [SerializeField] private GameObject robotExplosionPrefab;
        [SerializeField] private GameObject bombRoot;
        /// <summary>
        /// Transform that FixedUpdate places between the hands on every physics step; the bombRoot
        /// object above is only hidden once no bombs remain.
        /// </summary>
        [SerializeField, AutoCalc(false)] private Transform _bombRoot;
        [SerializeField] private GameObject trailEffectPrefab;
        readonly List<TrailObject> trails = new List<TrailObject>();

        private Coroutine startVariables;


        [SerializeField] private GameObject jet;
        private bool _stopVariables;

        public static Action OnBombThrowed;
        private bool _withinRedZone;
        /// <summary>
        /// Offset of the held bomb from the hand midpoint, measured in Start; _bombTossOffset is
        /// added on top while BombToss tweens it.
        /// </summary>
        private Vector3 _bombOffset = Vector3.zero;
        private Vector3 _bombTossOffset;
        /// <summary>
        /// Rotation-reset callback created on first use and reused by every later Reskin(false).
        /// </summary>
        private static TweenCallback resetRotation;

        /// <summary>
        /// Seconds during which OnTap ignores taps; Update counts it down from 1.
        /// </summary>
        private float timeout = 1f;

        public BzRagdoll bzRagdoll => _bzRagdoll;
        public BzThirdPersonRigid bzThirdPersonRigid => _bzThirdPersonRigid;

        /// <summary>
        /// Looked up with GetComponent on every access.
        /// </summary>
        private Animator animator => GetComponent<Animator>();
        private Vector3 middlePosition = Vector3.zero;
        private Vector3 lastMiddlePosition = Vector3.zero;

        private void Awake()
        {
            _instance = this;
            State = ECharacterState.Idle;
            // AddTo ties the subscription to this component, so it is disposed when the component
            // is destroyed.
            Skins.SkinUnlocker.NewSkinUnlockedByScore.Subscribe(OnNewSkinUnlockedPopUpOpen).AddTo(this);
            // The reset starts the next run from the start pose, as a fresh scene would.
            RewardPopup.Reset.Subscribe(x =>
            {
                // Stops the finished run's indicator, launch, settle-check and game-done
                // coroutines before Start begins new ones.
                StopAllCoroutines();
                bzRagdoll.IsRagdolled = false;
                rb.velocity = Vector3.zero;
                transform.position = startPosition;
                bombRoot.SetActive(true);
                // Cleared so that Launch starts a fresh launch coroutine on the next run.
                launchRoutine = null;
                _stopVariables = false;
                // Start subscribes the handler again, so it is removed first to keep a single
                // subscription.
                OnStateChanged -= OnStateChangedLocal;
                Start();
            }).AddTo(this);
        }

        internal Transform GetTransform()
        {
            // Once ragdolled, the root transform no longer follows the limbs, so the hips stand in
            // for the body's position.
            return bzRagdoll.IsRagdolled ? bzRagdoll.GetHipsTransform() : transform;
        }

        private void Start()
        {
            // Measured in the start pose so that FixedUpdate can keep the bomb at the same offset
            // from the midpoint of the two hands as they move.
            _bombOffset = _bombRoot.position - (animator.GetBoneTransform(HumanBodyBones.LeftHand).position + animator.GetBoneTransform(HumanBodyBones.RightHand).position) / 2f;

            State = ECharacterState.Idle;
            remainingTap = GameConstants.MaxTaps;
            startPosition = transform.position;

            // With a recorded best, its marker is placed at z equal to the high score cut to a
            // whole number; otherwise the best pointer is hidden.
            if (PlayerProfile.HighScore > 0)
            {
                var pos = transform.position;
                pos.z = (int)PlayerProfile.HighScore;
                LineDistanceMarker.SetWithooutAnimation(pos);
                GUIManager.Instance.HeaderScreen.ProgressBar.ShowBestValuePointer();
            }
            else
            {
                HeaderScreen.HideBest.Fire();
            }

            // The animator is switched on after the Wait.Second delay rather than at once.
            StartCoroutine(EnableAnimatorInSecond());
            Reskin(_reskin);
            animator.applyRootMotion = false;
            OnStateChanged += OnStateChangedLocal;
            // Kept so that Launch and StopAtRedZone can stop the indicator.
            startVariables = StartCoroutine(StartVariables());
        }

        /// <summary>
        /// Pools one trail per listed bone and parents it to that bone so it follows it. A missing
        /// prefab only logs a warning.
        /// </summary>
        private void CreateTrails()
        {
            if (trailEffectPrefab != null)
            {
                foreach (var bone in _bones)
                {
                    var boneTransform = animator.GetBoneTransform(bone);
                    trails.Add(trailEffectPrefab.Pool<TrailObject>(boneTransform.position, Quaternion.identity, boneTransform));
                }
            }
            else
            {
                Debug.LogWarning("trailEffectPrefab is null");
            }
        }

        internal static void SetReskin(bool reskin)
        {
            _reskin = reskin;
        }

        public static float deltaX = 0;

        /// <summary>
        /// Each frame until the first tap sets _stopVariables, both indicator values come from one
        /// phase p = Time.time × IndicatorFrequency: deltaX = sin(pπ) and multiplier = |cos(pπ)|.
        /// At p = 0, deltaX is 0 and multiplier is 1; at p = 0.5, deltaX is 1 and multiplier is 0.
        /// After the tap the loop keeps running but leaves the last values in place for the launch.
        /// </summary>
        IEnumerator StartVariables()
        {
            while (true)
            {
                if (!_stopVariables)
                {
                    float time = Time.time;
                    multiplier = Mathf.Abs(Mathf.Cos((time *
                                                      GameConstants.IndicatorFrequency) *
                                                     Mathf.PI));
                    deltaX = Mathf.Sin((time * GameConstants.IndicatorFrequency) * Mathf.PI);

                    // The red zone is where |deltaX| × OtherZoneSizeDeg < RedZoneSizeDeg. The
                    // _withinRedZone flag makes InRedZone fire on entry rather than every frame
                    // inside.
                    if (Mathf.Abs(deltaX) * GameConstants.OtherZoneSizeDeg < GameConstants.RedZoneSizeDeg)
                    {
                        if (!_withinRedZone)
                        {
                            InRedZone.Fire();
                        }

                        _withinRedZone = true;
                    }
                    else
                    {
                        _withinRedZone = false;
                    }
                }

                yield return Wait.EndOfFrame;
            }
        }

        /// <summary>
        /// Freezes the indicator at its centre: deltaX 0 puts the launch in the red zone and
        /// straight ahead, and multiplier 1 gives MaxPowerMultiplier.
        /// </summary>
        public void StopAtRedZone()
        {
            StopCoroutine(startVariables);
            deltaX = 0;
            multiplier = 1;
        }

        private void OnDisable()
        {
            OnStateChanged -= OnStateChangedLocal;
        }

        private void OnStateChangedLocal(ECharacterState s)
        {
            // Once the body starts falling, the trails fade out and the jet particles stop.
            if (s == ECharacterState.FlyDown)
            {
                TryRemoveTrails();
                if (jet != null)
                {
                    jet.GetComponentInChildren<ParticleSystem>(true)?.Stop();
                }
            }
        }

        private void TryRemoveTrails()
        {
            foreach (var trail in trails)
            {
                trail.RemoveTrailDelayed(0, 1);
            }
        }

        private static bool _turned = false;

        /// <summary>
        /// The _turned flag records whether the entry animation has already played. The first
        /// Reskin(true) fires ReskinStart, and further calls jump straight to the reskin idle
        /// state. Reskin(false) fires ReskinStop, tweens the rotation back to zero over one second,
        /// then sets it exactly to identity.
        /// </summary>
        internal static void Reskin(bool reskin)
        {
            _reskin = reskin;

            var instance = Instance;
            var anim = instance.animator;
            if (reskin)
            {
                instance.State = ECharacterState.Reskin;

                if (_turned)
                {
                    anim.enabled = true;
                    anim.Play("Reskin.Reskin Idle 2", 0, 0);
                }
                else
                {
                    _turned = true;
                    anim.SetTrigger("ReskinStart");
                }
            }
            else
            {
                anim.SetTrigger("ReskinStop");
                instance.State = ECharacterState.Idle;
                instance.transform.DORotate(Vector3.zero, 1).
                OnComplete(resetRotation ??= () => Instance.transform.rotation = Quaternion.identity);
                _turned = false;
            }
        }

        IEnumerator EnableAnimatorInSecond()
        {
            yield return Wait.Second;
            animator.enabled = true;
        }

        /// <summary>
        /// Returns false while the start-up timeout runs. Otherwise it returns true, even in states
        /// such as PreLaunch or Stopped where the tap does nothing.
        /// </summary>
        public bool OnTap()
        {
            if (timeout > 0) return false;

            // Freezes deltaX and multiplier at their values at the moment of the tap; the launch
            // then reads them.
            _stopVariables = true;

            switch (State)
            {
                case ECharacterState.Idle:
                    Launch();
                    break;
                case ECharacterState.Launch:
                case ECharacterState.FlyUp:
                case ECharacterState.FlyDown:
                case ECharacterState.Ragdoll:
                    DropDown();
                    break;
            }
            return true;
        }

        private void DropDown()
        {
            // While ragdolled, the root body no longer moves with the character, so the hips
            // rigidbody gives the real velocity.
            Rigidbody currentBody = bzRagdoll.IsRagdolled ?
                                    animator.GetBoneTransform(HumanBodyBones.Hips).
                                    GetComponent<Rigidbody>() :
                                    rb;

            var velocityDir = currentBody.velocity.normalized;
            // Only the horizontal part of the direction is kept, without renormalising, so its
            // length is at most 1.
            velocityDir.y = 0;

            if (remainingTap > 0)
            {
                var bomb = robotExplosionPrefab.Pool<RobotExplosion>(GetTransform().position
                                                                     + new Vector3(0, 0.3f, 1),
                                                                     Quaternion.identity);
                // The throw direction blends the horizontal heading toward straight down by
                // BombThrowingAngle/90, so 45 degrees gives the halfway blend. The speed is the
                // base BombVelocity plus BombGetsPlayerVelocityPercent of the body's speed.
                bomb.SetVelocity(Vector3.Lerp(velocityDir, Vector3.down, GameConstants.BombThrowingAngle / 90.0f)
                                 * (GameConstants.BombGetsPlayerVelocityPercent * currentBody.velocity.magnitude
                                    + GameConstants.BombVelocity));

                remainingTap--;
                OnBombThrowed?.Invoke();
                animator.SetTrigger("ThrowBomb");
            }

            // Checked after the throw, so the tap that spends the last bomb also restores the arms
            // and hides the held bomb.
            if (remainingTap <= 0)
            {
                CheckBombAndFreezeHands();
                if (bombRoot != null)
                {
                    bombRoot.SetActive(false);
                }
                else
                {
                    Debug.LogWarning("bombRoot is null for " + name);
                }
            }
        }


        /// <summary>
        /// Runs on the first accepted tap. It counts the launch, enters PreLaunch, hides the arms
        /// while bombs remain and stops the indicator before the launch coroutine starts.
        /// </summary>
        private void Launch()
        {
            PlayerProfile.IncreaseLaunchCount();
            State = ECharacterState.PreLaunch;

            CheckBombAndFreezeHands();

            StopCoroutine(startVariables);
            
            // Prevents a second launch coroutine until the reset handler clears the reference.
            if (launchRoutine is null)
            {
                launchRoutine = StartCoroutine(LaunchRoutine());
            }
        }

        /// <summary>
        /// Pools a jet effect under the jet object, using the perfect variant for a red-zone
        /// launch; nothing happens without a jet object.
        /// </summary>
        private void InitJet(bool perfect = false)
        {
            if (jet == null)
            {
                return;
            }

            var jetPrefab = perfect ? EffectrsRefference.Instance.JetPerfect : EffectrsRefference.Instance.Jet;
            
            if (jetPrefab != null)
            {
                var newJet = jetPrefab.AutoPool<ParticleObject>().transform;
                newJet.parent = jet.transform;
                newJet.localRotation = Quaternion.Euler(0f, 100, 0);
                newJet.localPosition = Vector3.zero;
                
            }
            else
            {
                Debug.LogWarning("Jet prefab is null");
            }
        }

        /// <summary>
        /// Picks the launch quality from the frozen deltaX and computes the launch force. It then
        /// waits for the camera transition and tweens the root velocity to that force over three
        /// seconds.
        /// </summary>
        IEnumerator LaunchRoutine()
        {
            GUIManager.HideBrandingScreen.Fire();
            // Must run before the force is computed, since it sets launchPower.
            GetValues();


            // The red test comes first, so the orange test only sees values outside red. Anything
            // beyond orange gets a plain jet with no signal or sound.
            if (Mathf.Abs(deltaX) * GameConstants.OtherZoneSizeDeg < GameConstants.RedZoneSizeDeg)
            {
                InitJet(perfect: true);
                RedZone.Fire();
                SFX.PerfectLaunch();
                CameraControl.Shake(true);

                CreateTrails();
            }
            else if (Mathf.Abs(deltaX) * GameConstants.OtherZoneSizeDeg < GameConstants.OrangeZoneSizeDeg)
            {
                InitJet(perfect: false);
                OrangeZone.Fire();
                SFX.Launch();
            }
            else
            {
                InitJet();
            }

            // Worked case: with launchPower 100, MinPowerMultiplier 0.5, MaxPowerMultiplier 1.5
            // and multiplier 1, the force is 150 along the launch direction.
            Vector3 launchForce = CalculateLaunchDirection().normalized * launchPower
                                                                        * Mathf.Lerp(GameConstants.MinPowerMultiplier,
                                                                             GameConstants.MaxPowerMultiplier,
                                                                             multiplier);
            yield return StartCoroutine(CameraControl.TransitionToNormal(GameConstants.LaunchPreparationTime));

            SFX.StartJet();
            animator.CrossFade("Flying.Airborne", 0.45f);
            // Reset so that Update's LookAt steering starts from a neutral rotation.
            transform.rotation = Quaternion.identity;
            State = ECharacterState.Launch;
            yield return DOTween.To(() => rb.velocity,
                              (value) => rb.velocity = value, launchForce,
                              3f).WaitForCompletion();
            // Lays the capsule along the z axis for flight; a ground hit in OnCollisionEnter sets
            // it back to y.
            gameObject.GetComponent<CapsuleCollider>().direction = 2;

            yield return null;
        }

        private void GetValues()
        {
            // During the tutorial both upgrades count as level 0.
            var speedLevel = Tutorial.TutorialManager.Instance.Running
                             ? 0
                             : PlayerProfile.GetUpgradeLevel(SettingsConst.SpeedAbilityId);
            var bouncingLevel = Tutorial.TutorialManager.Instance.Running
                                ? 0
                                : PlayerProfile.GetUpgradeLevel(SettingsConst.BouncingAbilityId);
            RobotExplosion.BombLevel = bouncingLevel;
            // Each speed level adds LaunchPowerMultiplierPerLevel of the base power; at 0.1 per
            // level, level 3 gives 1.3 × LaunchPower.
            launchPower = GameConstants.LaunchPower
                          * (1 + GameConstants.LaunchPowerMultiplierPerLevel * speedLevel);

            // Mathf.Lerp clamps its fraction, so at LevelsToDistanceToIncome total levels or more
            // the rate stays at MaxDistanceToIncome.
            DistanceToIncome = Mathf.Lerp(GameConstants.MinDistanceToIncome,
                                          GameConstants.MaxDistanceToIncome,
                                          PlayerProfile.TotalUpgradeLevels / GameConstants.LevelsToDistanceToIncome);
        }

        /// <summary>
        /// Editor drawing: the aim line while idle and the velocity otherwise, a line between the
        /// hands, and a spine-minus-neck direction drawn from the jet.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (State == ECharacterState.Idle)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(transform.position, CalculateLaunchDirection() + transform.position);
            }
            else
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(transform.position, rb.velocity + transform.position);
            }

            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(animator.GetBoneTransform(HumanBodyBones.LeftHand).position, animator.GetBoneTransform(HumanBodyBones.RightHand).position);

            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(jet.transform.position, jet.transform.position + animator.GetBoneTransform(HumanBodyBones.Spine).position - animator.GetBoneTransform(HumanBodyBones.Neck).position);
        }

        private Vector3 CalculateLaunchDirection()
        {
            // Elevation is fixed by LaunchVerticalAngleDeg, and the sideways angle is
            // LaunchHoryzontalAngleDeg scaled by deltaX; deltaX 0 gives (0, sin v, cos v),
            // straight ahead. The vector is not unit length in general, so LaunchRoutine
            // normalises it.
            return new Vector3(Mathf.Sin(GameConstants.LaunchHoryzontalAngleDeg * Mathf.Deg2Rad *
                                         deltaX),
                               Mathf.Sin(GameConstants.LaunchVerticalAngleDeg * Mathf.Deg2Rad),
                               Mathf.Cos(GameConstants.LaunchVerticalAngleDeg * Mathf.Deg2Rad) *
                               Mathf.Cos(GameConstants.LaunchHoryzontalAngleDeg * Mathf.Deg2Rad *
                                         deltaX));
        }

        private void Update()
        {
            if (timeout > 0)
                timeout -= Time.deltaTime;

            RBVelocity = ragdollController.AverageVelocity;
            RBMagnitude = ragdollController.AverageVelocity.magnitude;

            var body = GetTransform();
            // A body below y = -50 has left the level, so the whole run is reset and this frame
            // ends here.
            if (body.position.y < -50)
            {
                Debug.LogError("ERROR:Character of the border! Check why!");
                UI.RewardPopup.Reset.Fire();
                return;
            }

            // Past |x| = 130, the sideways velocity of the root is mirrored, and so is that of
            // every ragdoll body when ragdolled. The position is then clamped back to the limit,
            // turning the character inward.
            if (Mathf.Abs(body.position.x) > 130)
            {
                Debug.LogWarning("Character hit the border! Check why!");
                rb.velocity = new Vector3(-rb.velocity.x, rb.velocity.y, rb.velocity.z);
                if (bzRagdoll.IsRagdolled)
                {
                    foreach (var r in ragdollController.rigidbodies)
                    {
                        r.velocity = new Vector3(-r.velocity.x, r.velocity.y, r.velocity.z);
                    }
                }

                var p = body.position;
                if (p.x > 130)
                {
                    p.x = 130;
                }

                if (p.x < -130)
                {
                    p.x = -130;
                }

                body.position = p;
            }

            switch (State)
            {
                case ECharacterState.Launch:
                case ECharacterState.FlyUp:
                    // Root velocity turning negative in y marks the top of the flight. It switches
                    // the state to FlyDown and stops the camera shake.
                    transform.LookAt(body.position + rb.velocity);
                    if (rb.velocity.y < 0)
                    {
                        State = ECharacterState.FlyDown;
                        CameraControl.Shake(false);
                    }

                    break;
                case ECharacterState.FlyDown:
                    transform.LookAt(body.position + rb.velocity);
                    break;
            }

            // While the ragdoll blends back to animation, a half-second tween levels the rotation
            // to its yaw; a new tween starts every frame in that state.
            if (bzRagdoll._state == BzRagdoll.RagdollState.BlendToAnim)
            {
                transform.DORotate(new Vector3(0, transform.rotation.eulerAngles.y, 0), 0.5f);
            }

            CorrectHeight();
        }

        /// <summary>
        /// Above MaxHeight over the start height, the body is tweened to one unit below the limit
        /// over a second. Unless ragdolled, the root also turns toward its horizontal velocity.
        /// Every frame spent above the limit starts new tweens.
        /// </summary>
        private void CorrectHeight()
        {
            Transform body = GetTransform();
            if (body.position.y - startPosition.y > GameConstants.MaxHeight)
            {
                body.DOMoveY(GameConstants.MaxHeight + startPosition.y - 1, 1);
                var currentVelocity = rb.velocity;
                currentVelocity.y = 0;
                if (State != ECharacterState.Ragdoll)
                {
                    transform.DOLookAt(body.position + currentVelocity, 1);
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // No collision effects apply before the character is actually flying or once it has stopped.
            switch (state)
            {
                case ECharacterState.Reskin:
                case ECharacterState.Idle:
                case ECharacterState.PreLaunch:
                case ECharacterState.Launch:
                case ECharacterState.Stopped:
                    return;
            }
            // An obstacle hit fast enough breaks the obstacle and bounces the body up with a
            // scaled average velocity; a slower hit only ragdolls the body.
            if (collision.gameObject.GetComponent<Obstacle>() != null)
            {
                //hit obstacle
                if (RBMagnitude > GameConstants.MinPowerToBreakObstacle)
                {
                    rb.velocity = RBVelocity * GameConstants.ObstacleVelocityMultiplier;
                    State = ECharacterState.FlyUp;
                    WorldTileBlock.HideObject(collision.gameObject);
                    SFX.FallHit();
                    EffectrsRefference.Instance.ObstacleExplosion.AutoPool<ParticleObject>().transform.position = collision.contacts[0].point;
                    PlayerProfile.IncreaseDestroyedObjCount();
                }
                else
                {
                    if (!bzRagdoll.IsRagdolled && bzRagdoll._state == BzRagdoll.RagdollState.Animated)
                        bzRagdoll.IsRagdolled = true;
                }
            }
            else
            {
                // Any other contact counts as ground: the run enters Ragdoll. If the body was
                // still animated, the ragdoll starts together with the settle check.
                State = ECharacterState.Ragdoll;
                OnTouchToGround?.Invoke();
                if (!bzRagdoll.IsRagdolled && bzRagdoll._state == BzRagdoll.RagdollState.Animated)
                {
                    bzRagdoll.IsRagdolled = true;
                    StartCoroutine(CheckMinDistanceRoutine());
                }

                gameObject.GetComponent<CapsuleCollider>().direction = 1;
            }
        }

        /// <summary>
        /// Once per Wait.Second, a ragdoll whose middle moved less than 1 unit since the last check
        /// has its velocities zeroed. A slowly creeping body thus comes to rest, and
        /// OnCollisionStay can stop the run. The loop never ends by itself; only StopAllCoroutines
        /// in the reset handler ends it.
        /// </summary>
        IEnumerator CheckMinDistanceRoutine()
        {
            while (true)
            {
                if (bzRagdoll.IsRagdolled)
                {
                    middlePosition = ragdollController.GetMiddlePosition();
                    if (Vector3.Distance(lastMiddlePosition, middlePosition) < 1)
                    {
                        ragdollController.SetVelocity(Vector3.zero);
                        ragdollController.SetAngularVelocity(Vector3.zero);
                    }

                    lastMiddlePosition = middlePosition;
                }

                yield return Wait.Second;
            }
        }

        void CheckBombAndFreezeHands()
        {
            // While bombs remain, deactivating the upper arms also hides the forearms and hands
            // below them; with none left they are shown again.
            if (remainingTap > 0)
            {
                animator.GetBoneTransform(HumanBodyBones.LeftUpperArm).gameObject.SetActive(false);
                animator.GetBoneTransform(HumanBodyBones.RightUpperArm).gameObject.SetActive(false);
            }
            else
            {
                animator.GetBoneTransform(HumanBodyBones.LeftUpperArm).gameObject.SetActive(true);
                animator.GetBoneTransform(HumanBodyBones.RightUpperArm).gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Unlike OnCollisionEnter, this skips Complete but not Stopped. It ends the run only once
        /// the ragdoll's top speed reaches 1 or less.
        /// </summary>
        private void OnCollisionStay()
        {
            switch (state)
            {
                case ECharacterState.Reskin:
                case ECharacterState.Idle:
                case ECharacterState.PreLaunch:
                case ECharacterState.Launch:
                case ECharacterState.Complete:
                    return;
            }

            if (ragdollController.MaxVelocityMagnitude <= 1f)
            {
                // The Stopped check makes GameDone and the velocity reset happen once per run.
                if (State != ECharacterState.Stopped)
                {
                    State = ECharacterState.Stopped;
                    if (gameDoneRoutine == null)
                        gameDoneRoutine = StartCoroutine(GameDone());
                    ragdollController.Velocity = Vector3.zero;
                }
            }
            else
            {
                var deltaTime = Time.deltaTime;
                var velocityMultiplier = GameConstants.FloorVelocityDecreaseMultiplier;
                foreach (var ragdollBody in ragdollController.rigidbodies)
                {
                    // Damping per physics step: with FloorVelocityDecreaseMultiplier 0.5 and a
                    // 0.02 s step, each body keeps 1 − 0.5 × 0.02 = 0.99 of its velocity.
                    ragdollBody.velocity *= 1 - (1 - velocityMultiplier) * deltaTime;
                }
            }
        }

        /// <summary>
        /// Closes the run. It decommissions the trails, spends unused bombs at once and marks the
        /// reached distance. It then reports the score, waits for any open skin popup to close and
        /// shows the reward.
        /// </summary>
        private IEnumerator GameDone()
        {
            foreach (var trail in trails)
            {
                trail.Decommission();
            }

            // Unused bombs become one pooled explosion at the body and the count is cleared, so
            // the DropDown call below only restores the arms and hides the held bomb.
            if (remainingTap > 0)
            {
                robotExplosionPrefab.Pool<RobotExplosion>(GetTransform().position, Quaternion.identity);
                remainingTap = 0;
            }

            DropDown();
            // Compared before NewScore fires, so it measures against the best distance from
            // earlier runs.
            var bestScore = PlayerProfile.HighScore < DistanceReached;

            var pos = transform.position;
            pos.z = (int)DistanceReached;
            LineDistanceMarker.Set(pos, bestScore);

            yield return Wait.TwoSeconds;
            PlayerProfile.NewScore.Fire((long)DistanceReached);
            yield return Wait.Second;
            while (!_skinPopUpClosing)
            {
                yield return null;
            }
            _skinPopUpClosing = true;
            // The reward is the distance times the rate from GetValues, cut to an integer: 120.7 ×
            // 2.5 = 301.75 gives 301.
            RewardPopup.Set.Fire((int)(DistanceReached * DistanceToIncome));
            RewardPopup.Show.Fire();
            gameDoneRoutine = null;
            yield return null;
        }

        private void NewSkinPopUp_SkinSelect()
        {
            // The handler removes itself, so each popup opening adds exactly one subscription.
            NewSkinPopUp.SkinSelect -= NewSkinPopUp_SkinSelect;
            _skinPopUpClosing = true;
        }

        private void OnNewSkinUnlockedPopUpOpen(SkinUnlockData skinUnlockData)
        {
            // Holds GameDone back from showing the reward until NewSkinPopUp.SkinSelect fires.
            _skinPopUpClosing = false;
            NewSkinPopUp.SkinSelect += NewSkinPopUp_SkinSelect;
            NewSkinPopUp.NewSkinAvailable?.Invoke(skinUnlockData);
        }

        private void FixedUpdate()
        {
            // Reports the truncated distance on every physics step.
            ProgressBar.CurrentDistanceChanged.Fire((long)DistanceReached);
            if (_bombRoot != null)
            {
                // The held bomb sits at the hand midpoint plus the offset measured in Start and
                // the toss offset.
                _bombRoot.position = _bombOffset + (animator.GetBoneTransform(HumanBodyBones.LeftHand).position + animator.GetBoneTransform(HumanBodyBones.RightHand).position) / 2f + _bombTossOffset;
            }
        }

        internal void BombToss(float length)
        {
            // Raises the bomb one unit over half the length, then lowers it back to zero over the
            // other half.
            DOTween.To(() => _bombTossOffset, x => _bombTossOffset = x, Vector3.up, length / 2f).OnComplete(() =>
            {
                DOTween.To(() => _bombTossOffset, x => _bombTossOffset = x, Vector3.zero, length / 2f);
            });
        }
    }
}

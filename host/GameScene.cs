/*
 * Builds scene 1 from code: the service managers as bare objects, with their settings written into
 * named fields by Set. It then adds a 20 by 20 launch pad, a character with a minimal bone rig and
 * animator, a tagged main camera and a distance marker. The order matters: the profile is created
 * before the managers that read it. The tutorial manager comes last because it takes the UI
 * references that BuildGui returns.
 */
using System.Collections.Generic;
using Abilities;
using Admob;
using BombIt;
using BombItCore;
using BzKovSoft.RagdollTemplate.Scripts.Charachter;
using DailyReward;
using FirebaseModules;
using Gifts;
using Levelling;
using PlayerControl;
using Purchasing;
using RuntimeSettings;
using Skins;
using Tutorial;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameSetup
    {
        /// <summary>Scene 1: the managers, the launch pad, the character with its camera, and the GUI.</summary>
        private static void BuildGame()
        {
            // The profile comes first: the managers after it read it in their Awake.
            Obj("PlayerProfile").Add<PlayerProfile>();
            Obj("AutoLogin").Add<AutoLogin>();
            Obj("AchievementReporter").Add<AchievementReporter>();
            Obj("AdmobManager").Add<AdmobManager>();
            // Set writes the named field and returns the component, so several Set calls chain on
            // one line.
            Obj("FirebaseManager").Add<FirebaseManager>().Set("_firebaseSettings", Load<FirebaseSettings>("Firebase/FirebaseSettings"));
            Obj("IAPManager").Add<IAPManager>();
            Obj("DailyRewardManager").Add<DailyRewardManager>();
            Obj("SkinUnlocker").Add<SkinUnlocker>().Set("_skinSettings", Settings.SkinSettings);
            Obj("LevelUnlocker").Add<LevelUnlocker>();
            Obj("FreeAbilityGenerator").Add<FreeAbilityGenerator>()
                .Set("_allAbilities", Settings.AbilitySettings).Set("_freeGiftList", Load<FreeGiftList>("Gifts/FreeGiftList"));
            Obj("EnvironmentSceneLoader").Add<EnvironmentSceneLoader>();

            var effects = Obj("Effects").Add<EffectrsRefference>();
            // Each name in Effects is both a field of EffectrsRefference and a prefab path under
            // Effects/, so one list fills every field.
            foreach (var name in Effects)
            {
                effects.Set(name, Load<GameObject>("Effects/" + name));
            }

            var pad = Obj("LaunchPad").Add<BoxCollider>();
            // With its centre 0.5 down and a height of 1, the pad spans y = -1 to 0, so its top
            // face lies at y = 0.
            pad.center = new Vector3(0, -0.5f, 0);
            pad.size = new Vector3(20, 1, 20);

            BuildCharacter();
            BuildCamera();
            BuildDistanceMarker();
            // BuildGui returns the tutorial's UI references, which is why the tutorial manager is
            // created after it.
            var tutorialRefs = BuildGui();

            var tutorial = Obj("TutorialManager").Add<TutorialManager>();
            tutorial.Set("_tutorialSettings", new TutorialSettings { UpgradeAbilityType = AbilityType.Upgrade });
            tutorial.Set("_tutorialUIRefs", tutorialRefs);
        }

        private static void BuildCharacter()
        {
            var go = Obj("Character");
            // At y = 1 the capsule below, of height 2, reaches down to y = 0, the top of the
            // launch pad.
            go.transform.position = new Vector3(0, 1, 0);
            var character = go.Add<Character>();
            var animator = go.Add<Animator>();
            animator.enabled = false;
            // The capsule, the rigidbody, the ragdoll parts and the bonus spawner are fetched, not
            // added, so they must already be on the object once Character and Animator are added.
            var capsule = go.GetComponent<CapsuleCollider>();
            capsule.height = 2;
            capsule.radius = 0.5f;
            var body = go.GetComponent<Rigidbody>();

            var hips = Obj("Hips", go.transform);
            var hipsBody = hips.Add<Rigidbody>();
            // Being kinematic, the hips body is not moved by physics on its own.
            hipsBody.isKinematic = true;
            hips.Add<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            var spine = Obj("Spine", hips.transform);
            spine.transform.localPosition = new Vector3(0, 0.3f, 0);
            var neck = Obj("Neck", spine.transform);
            // The neck sits 0.7 above the hips: 0.3 to the spine plus 0.4.
            neck.transform.localPosition = new Vector3(0, 0.4f, 0);
            animator.SetBone(HumanBodyBones.Hips, hips.transform);
            animator.SetBone(HumanBodyBones.Spine, spine.transform);
            animator.SetBone(HumanBodyBones.Neck, neck.transform);
            // x mirrors each offset, negative for Left and positive for Right, so the two sides
            // are symmetric about the spine.
            foreach (var (side, x) in new[] { ("Left", -1f), ("Right", 1f) })
            {
                var upperArm = Obj(side + "UpperArm", spine.transform);
                upperArm.transform.localPosition = new Vector3(0.3f * x, 0.3f, 0);
                var hand = Obj(side + "Hand", upperArm.transform);
                hand.transform.localPosition = new Vector3(0.1f * x, -0.2f, 0.4f);
                var foot = Obj(side + "Foot", hips.transform);
                // The feet hang 0.9 below the hips. With the hips at world y = 1, they sit at y =
                // 0.1, just above the pad.
                foot.transform.localPosition = new Vector3(0.2f * x, -0.9f, 0);
                animator.SetBone(side == "Left" ? HumanBodyBones.LeftUpperArm : HumanBodyBones.RightUpperArm, upperArm.transform);
                animator.SetBone(side == "Left" ? HumanBodyBones.LeftHand : HumanBodyBones.RightHand, hand.transform);
                animator.SetBone(side == "Left" ? HumanBodyBones.LeftFoot : HumanBodyBones.RightFoot, foot.transform);
            }
            animator.AddState("Idle", 1f, ScriptableObject.CreateInstance<RandomStateMachine>());
            animator.AddState("Reskin.Reskin Start", 1f);
            animator.AddState("Reskin.Reskin Idle 2", 1f);
            animator.AddState("Flying.Airborne", 1f);
            animator.AddState("Flying.Throw Bomb", 0.5f, ScriptableObject.CreateInstance<BombToss>());
            // Each trigger leads to its state: ReskinStart into the reskin, ReskinStop back to
            // Idle, and ThrowBomb into the throw.
            animator.AddTransition("ReskinStart", "Reskin.Reskin Start");
            animator.AddTransition("ReskinStop", "Idle");
            animator.AddTransition("ThrowBomb", "Flying.Throw Bomb");

            var bombRoot = Obj("BombRoot", go.transform);
            // Half a unit up and 0.6 forward of the character's centre.
            bombRoot.transform.localPosition = new Vector3(0, 0.5f, 0.6f);
            var jet = Obj("Jet", go.transform);

            var ragdoll = go.GetComponent<RagdollController>();
            // The ragdoll gets both bodies and both colliders built here: the main body with its
            // capsule, and the hips body with its box.
            ragdoll.rigidbodies = new List<Rigidbody> { body, hipsBody };
            ragdoll.colliders = new List<Collider> { capsule, hips.GetComponent<BoxCollider>() };

            // The bomb root is given twice, as the object and as its transform, under two field
            // names.
            character.Set("rb", body).Set("_bzRagdoll", go.GetComponent<BzRagdoll>())
                .Set("_bzThirdPersonRigid", go.GetComponent<BzThirdPersonRigid>()).Set("ragdollController", ragdoll)
                .Set("robotExplosionPrefab", Load<GameObject>("Prefabs/RobotExplosion"))
                .Set("bombRoot", bombRoot).Set("_bombRoot", bombRoot.transform)
                .Set("trailEffectPrefab", Load<GameObject>("Effects/Trail")).Set("jet", jet);
            // The bonus prefab is the FloatingBonus registered under Prefabs/, whose 2-unit
            // trigger reaches the bonuses.
            go.GetComponent<FloatingBonusSpawner>().Set("floatingBonusPrefab", Load<GameObject>("Prefabs/FloatingBonus"));
        }

        private static void BuildCamera()
        {
            var go = Obj("Main Camera");
            // The tag makes this Camera.main, which the state command uses to read the camera's
            // mode and position.
            go.tag = "MainCamera";
            // Starts 5 units up and 10 units back along z from the world origin, where the
            // character starts.
            go.transform.position = new Vector3(0, 5, -10);
            var camera = go.Add<Camera>();
            go.Add<CameraControl>().Set("idleRadius", 0.5f).Set("shake", true)
                .Set("normalMode", Load<ModeConfig>("Cameras/Normal")).Set("shakeMode", Load<ModeConfig>("Cameras/Shake"))
                .Set("idleMode", Load<ModeConfig>("Cameras/Idle")).Set("reskinMode", Load<ModeConfig>("Cameras/Reskin"))
                .Set("curve", AnimationCurve.Linear(0, 0, 1, 1));
            go.Add<FogControl>().Set("_camera", camera);
        }

        private static void BuildDistanceMarker()
        {
            var go = Obj("DistanceMarker");
            // The line needs a material to draw with, so it gets one built from the Standard
            // shader.
            go.Add<LineRenderer>().material = new Material(Shader.Find("Standard"));
            var tablet = Ui("Tablet", go.transform);
            go.Add<LineDistanceMarker>()
                .Set("tablet", Image("TabletImage", tablet.transform))
                .Set("valueText", Small(Ui("Value", tablet.transform)).AddComponent<Text>())
                .Set("newHighScoreText", Small(Ui("NewHighScore", tablet.transform, false)).AddComponent<Text>())
                .Set("offset", new Vector3(0, 3, 0))
                .Set("newBestSprite", Sprite("NewBest"))
                .Set("defaultTexture", new Texture2D(4, 4)).Set("newBestTexture", new Texture2D(4, 4));
        }
    }
}

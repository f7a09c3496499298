using System.IO;
using BombIt;
using BombItCore;
using Integration;
using Pooling;
using UI;
using UI.Skins;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The engine host's part of the start: the build's scenes (0 the splash, 1 the game,
    /// "Environment" loaded additively), the prefabs the game loads or spawns (blank placeholders
    /// with the components and child points the code looks up), then the first scene.
    /// </summary>
    public static partial class GameSetup
    {
        public const int FrameRate = 50;

        /// <summary>A new session of the player: everything built afresh, the save folder as given.</summary>
        public static void Start(string persistentDataPath)
        {
            Engine.NewSession();
            Engine.FrameStep = 1f / FrameRate;
            Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            using (Engine.Assets())
            {
                RegisterPrefabs();
            }
            SceneManager.Register(0, "Splash", BuildSplash);
            SceneManager.Register(1, "Game", BuildGame);
            SceneManager.Register(2, "Environment", BuildEnvironment);
            Engine.Boot();
            // The first frame: the splash is up and waits for the privacy policy.
            Engine.Frame();
        }

        /// <summary>The effect prefabs, by the names of EffectrsRefference's fields.</summary>
        private static readonly string[] Effects =
            { "RobotExplosion", "ObstacleExplosion", "Jet", "JetPerfect", "CollectHard", "CollectChest", "PopUpCollectSoft", "NewCharacter", "BoughtCharacter" };

        private static GameObject Prefab(string path, GameObject go)
        {
            Resources.Register(path, go);
            return go;
        }

        private static void RegisterPrefabs()
        {
            Prefab("SpilSDK", Obj("SpilSDK"));

            var bomb = Prefab("Prefabs/RobotExplosion", Obj("RobotExplosion"));
            var bombBody = bomb.Add<Rigidbody>();
            bomb.Add<BoxCollider>().isTrigger = true;
            bomb.Add<RobotExplosion>().Set("rb", bombBody).Set("_initialScale", Vector3.one)
                .Set("_renderers", new System.Collections.Generic.List<MeshRenderer> { bomb.Add<MeshRenderer>() });

            var bonus = Prefab("Prefabs/FloatingBonus", Obj("FloatingBonus"));
            var bonusTrigger = bonus.Add<BoxCollider>();
            bonusTrigger.isTrigger = true;
            // Bonuses sit one unit above the path of a body that flies lying (1 unit tall): 2 units reach it.
            bonusTrigger.size = Vector3.one * 2;
            bonus.Add<FloatingBonus>().Set("visualisations", new System.Collections.Generic.List<GameObject>
            {
                Obj("Nothing", bonus.transform, false), Obj("Hard", bonus.transform, false), Obj("Chest", bonus.transform, false),
            });

            foreach (var effect in Effects)
            {
                Particles(Prefab("Effects/" + effect, Obj(effect + "Fx")));
            }
            Prefab("Effects/Trail", Obj("Trail")).Add<TrailObject>();

            BuildSkinItemPrefab();
            foreach (var skin in new[] { "Classic", "Red", "Blue", "Gold", "Green", "Purple", "Vip1", "Vip2", "Vip3" })
            {
                Prefab("Skins/Previews/" + skin, Obj(skin + "Preview"));
                Resources.Register("Skins/Icons/" + skin, Sprite(skin + "Icon"));
            }

            // The worlds of Environment/WorldConfig: world 1 holds tiles 00..02, the others 01..03.
            for (var world = 1; world <= 4; world++)
            {
                for (var tile = world == 1 ? 0 : 1; tile <= (world == 1 ? 2 : 3); tile++)
                {
                    Prefab($"World/W{world:D2}T{tile:D2}", Tile(world, tile));
                }
            }

            // The sequential generator's world definition: world 2's tiles and a block pool.
            var worldDef = ScriptableObject.CreateInstance<WorldDefData>();
            worldDef.Elements = new System.Collections.Generic.List<WorldDefData.WorldElement>();
            for (var tile = 1; tile <= 3; tile++)
            {
                worldDef.Elements.Add(new WorldDefData.WorldElement { tileBlock = Resources.Load<GameObject>($"World/W02T{tile:D2}") });
            }
            worldDef.SpawningPool = Obj("WorldBlocksPool");
            worldDef.SpawningPool.Add<PathologicalGames.SpawnPool>();
            Resources.Register("Environment/WorldDef", worldDef);

            // The dummy generator's plane (10 x 10 before its scale) and obstacle.
            Prefab("Prefabs/DummyGround", Obj("DummyGround")).Add<BoxCollider>().size = new Vector3(10, 0.1f, 10);
            var dummyObstacle = Prefab("Prefabs/DummyObstacle", Obj("DummyObstacle"));
            dummyObstacle.Add<BoxCollider>();
            dummyObstacle.Add<Obstacle>();
        }

        public const float TileLength = 300f;

        /// <summary>A 300 m stretch of ground with obstacles to break and one that stands.</summary>
        private static GameObject Tile(int world, int tile)
        {
            var go = Obj($"W{world:D2}T{tile:D2}");
            var block = go.Add<WorldTileBlock>();
            block.WorldIndex = world;
            block.TileIndex = tile;
            block.StartPoint = Obj("Start", go.transform).transform;
            block.StartPoint.localPosition = new Vector3(0, 0, -TileLength / 2);
            block.EndPoint = Obj("End", go.transform).transform;
            block.EndPoint.localPosition = new Vector3(0, 0, TileLength / 2);
            var ground = Obj("Ground", go.transform).Add<BoxCollider>();
            ground.center = new Vector3(0, -0.5f, 0);
            // Wider than the |x| 130 border the character is turned back at, so a body that slides
            // past it still lies on the ground.
            ground.size = new Vector3(400, 1, TileLength);
            // A tile's ground is indestructable geometry: a bomb blast that reaches it pushes the character.
            ground.gameObject.Add<Indestructable>();
            for (var i = 0; i < 3; i++)
            {
                var obstacle = Obj("Obstacle" + i, go.transform);
                obstacle.transform.localPosition = new Vector3(i * 4 - 4, 2, -100 + i * 100);
                obstacle.Add<MeshFilter>();
                obstacle.Add<MeshRenderer>();
                obstacle.Add<BoxCollider>().size = new Vector3(4, 4, 4);
                obstacle.Add<Obstacle>();
            }
            var rock = Obj("Rock_nonDestr", go.transform);
            rock.transform.localPosition = new Vector3(20, 3, 50);
            rock.Add<MeshFilter>();
            rock.transform.localScale = new Vector3(6, 6, 6);
            rock.Add<MeshCollider>();
            rock.Add<Indestructable>();
            return go;
        }

        private static void BuildSkinItemPrefab()
        {
            var go = Ui("SkinTile", null);
            var item = go.Add<SkinItem>();
            Button("SkinTileButton", go.transform, item.ToggleSelectedState);
            var distance = Ui("DistanceRoot", go.transform, false);
            var vip = Ui("VipRoot", go.transform, false);
            Button("VipSkin", vip.transform, item.PurchaseVipSubscription);
            var hard = Ui("HardCurrencyRoot", go.transform, false);
            Button("BuySkin", hard.transform, item.PurchaseSkin);
            var locked = Image("Locked", go.transform);
            locked.raycastTarget = false;
            item.Set("_distanceRoot", distance).Set("_distanceText", Text("DistanceText", distance.transform))
                .Set("_vipRoot", vip).Set("_hardCurrencyRoot", hard).Set("_hardCurrencyText", Text("PriceText", hard.transform))
                .Set("_icon", Image("Icon", go.transform)).Set("_lockedImage", locked)
                .Set("_selectedRoot", Ui("Selected", go.transform, false)).Set("_rt", (RectTransform)go.transform);
            Prefab("Prefabs/SkinTile", go);
        }

        private static void BuildSplash()
        {
            // The splash manager sits on the SDK loader's object, which the loader keeps across
            // scene loads, so it can report the finished load.
            var loader = Obj("SpilSDKLoader");
            loader.Add<SpilSDKLoader>().Set("_spilSDKPrefab", Load<GameObject>("SpilSDK"));
            loader.Add<SplashManager>().Set("_spilImage", Obj("SpilImage", loader.transform)).Set("_loadSceneIndex", 1);
            Obj("PrivacyPolicy").Add<SpilPrivacyPolicy>();
        }

        private static void BuildEnvironment()
        {
            Obj("EnvironmentGenerator").Add<EnvironmentGenerator>().Set("egConfig", Load<WorldGenerationSetConfig>("Environment/WorldConfig"));

            // The other two generators stand far to the sides of the run's track. Nothing in the
            // game starts the sequential one, so once the scene is awake the host does, as its
            // caller would: the character's hips (the body that flies) as its player and the
            // world definition. Its blocks follow the player's x, so they lie 1000 m below the track.
            var sequential = Obj("WorldGeneratorSequential");
            sequential.transform.position = new Vector3(3000, 0, 0);
            var generator = sequential.Add<WorldGeneratorSequential>().Set("worldRoot", sequential.transform).Set("_startPositionY", -1000f);
            void SetGoing(Scene scene, LoadSceneMode mode)
            {
                SceneManager.sceneLoaded -= SetGoing;
                generator.InitPlayer(BombIt.Character.Instance.bzRagdoll.GetHipsTransform());
                generator.LoadWorld(Load<WorldDefData>("Environment/WorldDef"));
            }
            SceneManager.sceneLoaded += SetGoing;
            var dummy = Obj("DummyWorldGenerator");
            dummy.transform.position = new Vector3(-3000, 0, 0);
            dummy.Add<DummyWorldGenerator>().Set("WorldSize", new Vector2(2, 3))
                .Set("Ground", Load<GameObject>("Prefabs/DummyGround")).Set("Obstacle", Load<GameObject>("Prefabs/DummyObstacle"));
        }
    }
}

/*
 * Turns one typed line into an action on the running game and prints what came of it. Run
 * dispatches on the first word. Commands that change the game are followed by one Engine.Frame so
 * their effect settles, while queries and waits return without it. Button commands find a
 * Selectable by name and rank candidates by DrawOrder, which lists every shown Graphic from back
 * to front. Press asks Touchable whether the button's middle is on the screen and whether a
 * full-screen raycasting graphic drawn later covers it. PrintState and PrintTexts only read the
 * scene and write to Out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BombIt;
using DoozyUI;
using PlayerControl;
using SpilGames.Unity;
using SRDebugger.Internal;
using TheNextFlow.UnityPlugins;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using CategoryAttribute = System.ComponentModel.CategoryAttribute;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The player's side of the host: typed commands become touches, waits, focus changes and
    /// device states. A touch reaches a button only when it is shown and interactable and nothing
    /// drawn above it (a full-screen blocker, say) takes the touch first.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Every line the commands print goes to this writer, so assigning another one redirects
        /// all of it.
        /// </summary>
        public static TextWriter Out = Console.Out;

        /// <summary>
        /// Printed when the first word is unknown, so it should name the same commands as the cases
        /// in Run.
        /// </summary>
        public const string Help = "tap | click NAME [N] | wait SECONDS | focus on|off | online on|off | accept | refuse | " +
                                   "dialog yes|no | video close|dismiss|on|off | buttons | texts NAME | debug [OPTION|screenshot] | state | quit";

        /// <summary>Runs one command line; false when the line asks to quit.</summary>
        public static bool Run(string line)
        {
            // Runs of spaces give no empty words, so "click  Play" still has Play as its second
            // word. A blank line does nothing and keeps the loop going.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            // A command given without an argument sees an empty string, so "focus" alone turns
            // focus off, "online" alone disconnects, "dialog" alone answers no and "debug" alone
            // lists the options.
            var arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    // The invariant culture makes "0.5" parse the same on any machine, and a
                    // non-number throws out of Run. The engine runs the seconds itself, so no
                    // extra frame follows.
                    Engine.RunFor(float.Parse(arg, CultureInfo.InvariantCulture));
                    return true;
                // With no DropBall and no GUI manager the target is null, and Press reports that
                // no such button is shown.
                case "tap":
                    // While the daily mini-game is up, its own tap zone takes the touch.
                    Report("tap", Press(Find("DropBall", 1) ?? GUIManager.Instance?.TapZone.GetComponent<Selectable>()));
                    break;
                case "click":
                    // The optional third word picks the Nth button of that name in draw order,
                    // counting from 1, so "click Buy 2" skips the rearmost Buy. The whole line is
                    // echoed only when the press fails.
                    Report(line, Press(Find(arg, words.Length > 2 ? int.Parse(words[2]) : 1)));
                    break;
                case "focus":
                    Engine.SetFocus(arg == "on");
                    break;
                case "online":
                    NetworkConnectivity.SetConnected(arg == "on");
                    break;
                case "accept":
                case "refuse":
                    Spil.Instance.AnswerPrivacyPolicy(words[0] == "accept");
                    break;
                case "dialog":
                    MobileNativePopups.Answer(arg == "yes");
                    break;
                case "video":
                    // "on" and "off" set whether a video is available. Any other word, such as
                    // close or dismiss, is stored as the reason the next video finishes.
                    if (arg == "on" || arg == "off") Spil.Instance.VideoAvailable = arg == "on";
                    else Spil.Instance.VideoFinishReason = arg;
                    break;
                case "buttons":
                    // Lists only the buttons a touch would reach right now, from back to front.
                    Out.WriteLine("buttons: " + string.Join(" ", Clickable().Select(s => s.name)));
                    return true;
                case "texts":
                    PrintTexts(arg);
                    return true;
                case "debug":
                    DebugPanel(arg);
                    break;
                case "state":
                    PrintState();
                    return true;
                default:
                    Out.WriteLine("unknown command; commands: " + Help);
                    return true;
            }
            // Only the commands that break out of the switch get here. One frame lets the touch or
            // state change take effect before the next line is read.
            Engine.Frame();
            return true;
        }

        private static void Report(string what, string result)
        {
            // A successful press prints nothing; only the reason for a failure is shown.
            if (result != null) Out.WriteLine(what + ": " + result);
        }

        private static IEnumerable<Selectable> Clickable()
        {
            var order = DrawOrder();
            // A button counts when it is interactable and Touchable finds no reason against it.
            // Buttons whose graphic is not in the draw order sort last.
            return Object.FindObjectsOfType<Selectable>().Where(s => s.IsInteractable() && Touchable(s, order) == null).OrderBy(s => Place(order, s));
        }

        private static Selectable Find(string name, int nth)
        {
            var order = DrawOrder();
            // Unlike Clickable, this ignores whether the button can be reached, so Press can still
            // explain why a named button fails. An nth below 1 acts like 1, and a count past the
            // matches gives null.
            return Object.FindObjectsOfType<Selectable>().Where(s => s.name == name).OrderBy(s => Place(order, s)).Skip(nth - 1).FirstOrDefault();
        }

        /// <summary>Touches the middle of the button; null when it took the touch, else why not.</summary>
        public static string Press(Selectable target)
        {
            var why = Touchable(target, DrawOrder());
            if (why != null) return why;
            // Only Toggle gets its own press; every other Selectable is cast to Button. A false
            // result from either press becomes "not interactable".
            var pressed = target is Toggle toggle ? toggle.Press() : ((Button)target).Press();
            return pressed ? null : "not interactable";
        }

        /// <summary>Whether a touch can reach the button: it is on the screen and nothing above covers it.</summary>
        private static string Touchable(Selectable target, List<Graphic> order)
        {
            if (target == null) return "no such button is shown";
            // The touch lands at the centre of the button's rect, taken in the world space that
            // the screen check compares against.
            var point = Middle(target.transform);
            if (!OnScreen(point)) return "off the screen";
            // Only graphics after the button's own graphic in draw order, meaning drawn above it,
            // can block, and the button's children never do. If its graphic is not in the order,
            // IndexOf gives -1 and every shown graphic is checked. For example, with the order
            // [Back, Play, Shade], Skip(2) leaves only Shade.
            var blocker = order.Skip(order.IndexOf(target.targetGraphic ?? target.GetComponent<Graphic>()) + 1).FirstOrDefault(g => !g.transform.IsChildOf(target.transform) && TakesTouch(g, point));
            return blocker == null ? null : "covered by " + blocker.name;
        }

        private static Vector2 Middle(Transform t) => t.TransformPoint(((RectTransform)t).rect.center);

        /// <summary>
        /// The edges count as on the screen, so a point at x = Screen.width can still be touched.
        /// </summary>
        private static bool OnScreen(Vector2 point) => point.x >= 0 && point.y >= 0 && point.x <= Screen.width && point.y <= Screen.height;

        /// <summary>A full-screen graphic that raycasts takes a touch anywhere its filters let it.</summary>
        private static bool TakesTouch(Graphic g, Vector2 point)
        {
            // Hidden graphics, graphics that do not raycast, and graphics under an enabled
            // CanvasGroup that lets raycasts through never block.
            if (!g.raycastTarget || !g.isActiveAndEnabled) return false;
            if (g.GetComponentsInParent<CanvasGroup>().Any(group => group.enabled && !group.blocksRaycasts)) return false;
            var corners = new Vector3[4];
            g.rectTransform.GetWorldCorners(corners);
            // Corner 0 is the bottom-left and corner 2 the top-right. A graphic that does not span
            // the whole screen is ignored, so a smaller panel lying partly over a button does not
            // count as covering it.
            if (corners[0].x > 0 || corners[0].y > 0 || corners[2].x < Screen.width || corners[2].y < Screen.height) return false;
            // Every raycast filter on the graphic must accept the point, and a graphic with no
            // filters blocks everywhere. The camera is passed as null.
            return g.GetComponents<ICanvasRaycastFilter>().All(f => f.IsRaycastLocationValid(point, null));
        }

        private static int Place(List<Graphic> order, Selectable s)
        {
            var index = order.IndexOf(s.targetGraphic ?? s.GetComponent<Graphic>());
            // The -1 that IndexOf gives for a missing graphic becomes int.MaxValue, so such
            // buttons sort after every drawn one.
            return index < 0 ? int.MaxValue : index;
        }

        /// <summary>Shown graphics from back to front: by canvas sorting order, then hierarchy order.</summary>
        private static List<Graphic> DrawOrder()
        {
            var order = new List<(int sorting, int sequence, Graphic graphic)>();
            // A root canvas has no canvas above it. GetComponentInParent on the parent also checks
            // the parent itself, so a canvas whose direct parent holds a canvas is nested and is
            // not a root.
            var roots = Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null);
            // The instance ID breaks ties between roots of equal sorting order, so the walk visits
            // roots in the same order on every call.
            foreach (var canvas in roots.OrderBy(c => c.sortingOrder).ThenBy(c => c.GetInstanceID()))
            {
                Walk(canvas.transform, canvas.sortingOrder, order);
            }
            // The sequence makes every key unique, so within one sorting value the graphics keep
            // the order of the depth-first walk.
            return order.OrderBy(o => o.sorting).ThenBy(o => o.sequence).Select(o => o.graphic).ToList();
        }

        private static void Walk(Transform t, int sorting, List<(int, int, Graphic)> order)
        {
            // An inactive object hides its whole subtree, so none of its graphics are listed.
            if (!t.gameObject.activeInHierarchy) return;
            var canvas = t.GetComponent<Canvas>();
            // A nested enabled canvas can only raise the sorting value it inherits. For example, a
            // child canvas at 5 under a root at 0 puts its graphics after those of another root at
            // 3.
            if (canvas != null && canvas.enabled) sorting = Math.Max(sorting, canvas.sortingOrder);
            // The running count numbers graphics in visit order: a parent before its children, and
            // siblings in hierarchy order.
            foreach (var g in t.GetComponents<Graphic>()) order.Add((sorting, order.Count, g));
            foreach (Transform child in t) Walk(child, sorting, order);
        }

        /// <summary>The texts shown under the objects of that name, in draw order: on the screen and not faded out.</summary>
        private static void PrintTexts(string name)
        {
            // A text matches when it or any ancestor carries the name, its middle is on the
            // screen, and no CanvasGroup above it has an alpha of 0 or less.
            var texts = DrawOrder().Where(g => g is TMPro.TMP_Text || g is Text).Where(g => g.GetComponentsInParent<Transform>().Any(t => t.name == name)
                && OnScreen(Middle(g.transform)) && !g.GetComponentsInParent<CanvasGroup>().Any(c => c.alpha <= 0))
                .Select(g => g.name + " = " + (g is Text text ? text.text : ((TMPro.TMP_Text)g).text).Replace("\n", "\\n")).ToList();
            // Line breaks inside each text were escaped above, so each text takes exactly one
            // output line.
            Out.WriteLine(texts.Count == 0 ? "no texts shown under " + name : string.Join(Environment.NewLine, texts));
        }

        /// <summary>
        /// The debug panel's part: SROptions' public methods as buttons by category, one pressed by
        /// name, or the bug report's screenshot taken and its PNG written into the save folder.
        /// </summary>
        private static void DebugPanel(string option)
        {
            // Keeps only the public, non-static, parameterless methods that SROptions declares
            // itself. IsSpecialName drops property and event accessors.
            var options = typeof(SROptions).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => !m.IsSpecialName && m.GetParameters().Length == 0).ToList();
            // This is checked before the method names, so "screenshot" never invokes an option of
            // that name.
            if (option == "screenshot")
            {
                MainThreadDispatcher.StartCoroutine(BugReportScreenshotUtil.ScreenshotCaptureCo());
                // It waits for the end of the frame.
                Engine.Frame();
                var file = Path.Combine(Application.persistentDataPath, "bug-report-screenshot.png");
                // The same file is overwritten each time a screenshot is taken.
                File.WriteAllBytes(file, BugReportScreenshotUtil.ScreenshotData);
                Out.WriteLine($"screenshot: {BugReportScreenshotUtil.ScreenshotData.Length} bytes in {file}");
                // The bug report takes the bytes with it.
                BugReportScreenshotUtil.ScreenshotData = null;
            }
            else if (options.FirstOrDefault(m => m.Name == option) is { } method)
            {
                // Names match case-sensitively. The option runs on SROptions.Current, and Run then
                // advances one frame.
                method.Invoke(SROptions.Current, null);
            }
            else
            {
                // An empty or unknown option lists every method grouped by its Category attribute,
                // or under "Default" when it has none, with screenshot appended.
                Out.WriteLine("debug options: " + string.Join(" | ", options.GroupBy(m => m.GetCustomAttribute<CategoryAttribute>()?.Category ?? "Default")
                    .Select(c => c.Key + ": " + string.Join(" ", c.Select(m => m.Name)))) + " | screenshot");
            }
        }

        private static void PrintState()
        {
            // Without a GUI manager scene 1 is not built yet, so nothing else can be read.
            if (GUIManager.Instance == null)
            {
                Out.WriteLine("state: splash (waiting for the privacy policy)");
                return;
            }
            Out.WriteLine($"profile: soft={PlayerProfile.SoftCurrency} hard={PlayerProfile.HardCurrency} best={PlayerProfile.HighScore} " +
                          $"total={PlayerProfile.TotalDistance} level={PlayerProfile.CurrentLevel} launches={PlayerProfile.LaunchCount} " +
                          $"speed={PlayerProfile.GetUpgradeLevel("speed")} bouncing={PlayerProfile.GetUpgradeLevel("bouncing")} " +
                          $"skin={PlayerProfile.CurrentSkin} skins={PlayerProfile.UnlockedSkinCount} tutorialDone={PlayerProfile.TutorialCompleted} " +
                          $"noAds={PlayerProfile.HasNoAds} vip={PlayerProfile.HasSubscription}");
            var character = Character.Instance;
            if (character != null)
            {
                // This line and the two after it are printed only while a character exists.
                Out.WriteLine($"character: state={character.State} distance={character.DistanceReached:0.0} bombs={character.remainingTap} " +
                              $"tutorial={Tutorial.TutorialManager.Instance?.Running == true} paused={TimeManagement.CustomTime.LocalTimeScale <= 0}");
                // Reads the profile's stored data by member name, which needs a PlayerProfile
                // object in the scene.
                var data = (PlayerProfileData)Object.FindObjectOfType<PlayerProfile>().Get("_profile");
                Out.WriteLine($"run: gauge={Character.deltaX:0.00} perfect={data.PerfectLaunchCount} bounces={data.TotalBounces} broken={data.DestroyedObjCount} " +
                              $"at={character.bzRagdoll.GetHipsTransform().position} camera={Camera.main.GetComponent<CameraControl>().mode}@{Camera.main.transform.position}");
                Out.WriteLine("bonuses: " + string.Join(" ", Object.FindObjectsOfType<BombItCore.FloatingBonus>().Select(b => b.transform.position)));
            }
            var environment = Object.FindObjectOfType<EnvironmentGenerator>();
            if (environment != null)
            {
                var tiles = environment.loaded.Where(b => b.gameObject.activeInHierarchy).OrderBy(b => b.StartPoint.position.z).Select(b => $"{b.Name}@{b.StartPoint.position.z:0}");
                var sequential = (List<WorldTileBlock>)Object.FindObjectOfType<WorldGeneratorSequential>().Get("_generatedBlocks");
                Out.WriteLine($"world: tiles {string.Join(" ", tiles)} sequential={sequential.Count} dummy={Object.FindObjectOfType<DummyWorldGenerator>().transform.childCount}");
            }
            var services = NPBinding.GameServices;
            var achievements = "";
            // The callback fills the string. If it has not run by the WriteLine below, the
            // achievements print as empty.
            services.LoadAchievements((list, error) => achievements = list == null ? error : string.Join(" ", list.Select(a => $"{a.GlobalIdentifier}={a.PercentageCompleted:0}%")));
            Out.WriteLine($"services: signedIn={services.LocalUser.IsAuthenticated} cloud={NPBinding.CloudServices.IsInitialised()} profileReady={PlayerProfile.IsReady} achievements: {achievements}");
            // Only pause screens whose root object is active are listed. When both texts are
            // active, go wins over ready.
            var pause = Object.FindObjectsOfType<UI.PauseScreen>().Where(p => ((GameObject)p.Get("_root")).activeSelf)
                .Select(p => ((GameObject)p.Get("_goText")).activeSelf ? "PauseScreen:go" : ((GameObject)p.Get("_readyText")).activeSelf ? "PauseScreen:ready" : "PauseScreen");
            // Tips are listed only when the tutorial manager and its UI references exist, and each
            // active tip adds its object name.
            var tips = Tutorial.TutorialManager.Instance?.Get("_tutorialUIRefs") is Tutorial.TutorialUIRefs refs
                ? new[] { refs.LaunchTip, refs.ThrowBombTip, refs.Blocker.gameObject, refs.UpgradeMask }.Where(g => g.activeInHierarchy).Select(g => g.name)
                : Enumerable.Empty<string>();
            var screens = Object.FindObjectsOfType<ParentScreen>().Where(s => (bool)s.Get("ActiveNow")).Select(s => s.name).Concat(pause).Concat(tips);
            // Every UIElement found adds its parent's name, with no check that it is shown.
            var popups = Object.FindObjectsOfType<UIElement>().Select(e => e.transform.parent.name);
            Out.WriteLine("screens: " + string.Join(" ", screens.Concat(popups)));
            var bar = GUIManager.Instance.HeaderScreen.ProgressBar;
            // A pointer prints its text only when the bar holds a component under that name and
            // its object is active; otherwise it prints "hidden".
            string PointerText(string name) => bar.Get(name) is Component p && p.gameObject.activeSelf ? ((TMPro.TMP_Text)p.Get("textObject")).text : "hidden";
            Out.WriteLine($"progress: fill={((Image)bar.Get("image")).fillAmount:0.00} current={PointerText("currentPointer")} best={PointerText("bestPointer")} max={bar.MaxValue}");
            // Each notification badge is named by its parent object.
            Out.WriteLine("badges: " + string.Join(" ", Object.FindObjectsOfType<UI.Notification.NotificationSign>().Select(s => s.transform.parent.name)));
        }
    }
}

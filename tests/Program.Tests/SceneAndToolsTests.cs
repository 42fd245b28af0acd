/*
 * Checks scene start-up, canvas fitting and developer gm commands by running the program on a
 * fresh data directory with a command script, then asserting on the printed scene tree and on the
 * saved LocalData.cfg. The second class calls helpers directly in the test process: hashing,
 * timestamps, rounding, data path, text spacing and swipe input. Those tests change Application
 * properties and the EventManager and InputManager singletons, so they sit in the InProcess
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Assets.Scripts.managers.inputmgr;
using Assets.Scripts.managers.localdatamgr;
using Core.Events;
using FrameWork;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using EventType = Core.Events.EventType;

namespace Program.Tests
{
    public class SceneAndToolsTests
    {
        [Fact]
        public void LoadingButtonLoadsMainSceneKeepingEventSystemAndGameRoot()
        {
            // The first show runs before the click, so only the loading scene's objects appear.
            // The second show runs after a one-second wait and must list EventSystem and GameRoot
            // at the top, ahead of the main Canvas.
            string output = Example.Run(Example.NewDataDir(), "show\nclick Loading\nwait 1\nshow\n");

            Assert.Contains("> show\nLoading\nEventSystem\n>", output);
            Assert.Matches(@"^> show\nEventSystem\nGameRoot\nCanvas match=1\n", Example.After(output, "show"));
        }

        /// <summary>
        /// In the notched case the safe rectangle starts at y=102 and is 2202 tall, so the anchors
        /// become 102/2436≈0.042 and (102+2202)/2436≈0.946. Canvas match drops from 1 to 0 and
        /// Background scale rises from 1 to 1.217. With no screen arguments, Background prints no
        /// scale at all.
        /// </summary>
        [Theory]
        [InlineData("", "Canvas match=1\n  Background\n  SafeArea anchors=(0,0)-(1,1)\n    MainPanel\n")]
        [InlineData("--width 1080 --height 1920", "Canvas match=1\n  Background scale=1\n  SafeArea anchors=(0,0)-(1,1)\n    MainPanel\n")]
        [InlineData("--width 1125 --height 2436 --safe 0,102,1125,2202", "Canvas match=0\n  Background scale=1.217\n  SafeArea anchors=(0,0.042)-(1,0.946)\n    MainPanel\n")]
        public void CanvasBackgroundAndSafeAreaFitTheScreen(string screen, string expected)
        {
            string output = Example.Run(Example.NewDataDir(), "click Loading\nframes 1\nshow Canvas\n", screen);

            Assert.Contains("> show Canvas\n" + expected, output);
        }

        [Fact]
        public void DeveloperCommandsDoWhatTheirBodiesSay()
        {
            string dir = Example.NewDataDir();
            // Seeding HasFinishGuide as true here, while the later run uses a fresh directory
            // without it, checks the gm commands both with and without this flag.
            Example.WriteLocalData(dir, new Dictionary<string, object> { { "HasFinishGuide", true } });
            string output = Example.Run(dir, "click Loading\nwait 1\ngm GMS\nshow GridRoot\ngm GMTestWithParam hi\ngm GMT\ngm GM4\n"
                + "gm GM1\nshow MainPanel\nshow GameOverPanel\ngm GM2\nshow ReplayPanel\n", withLog: true);

            // GMS must leave exactly six cells drawn as TipsGrid under GridRoot.
            Assert.Equal(6, Regex.Matches(Example.After(output, "show GridRoot"), @"grid_\d+ \[TipsGrid").Count);
            Assert.Contains("GMTestWithParam1: hi", output);
            Assert.DoesNotContain("Exception", output);
            // GM1 must close MainPanel and open GameOverPanel showing a score of 12. GM2 then
            // opens ReplayPanel and saves a BravoMomentReplayData entry.
            Assert.Contains("> show MainPanel\nno MainPanel\n> show GameOverPanel\nGameOverPanel\n", output);
            Assert.Contains("ScoreText_2 \"12\"", Example.After(output, "show GameOverPanel"));
            Assert.Contains("> show ReplayPanel\nReplayPanel\n", output);
            Assert.IsType<BravoMomentReplayData>(SavedData(dir)["BravoMomentReplayData"]);

            dir = Example.NewDataDir();
            // GM5 followed by GM3 must likewise end with MainPanel closed, ReplayPanel open and
            // replay data saved.
            output = Example.Run(dir, "click Loading\nwait 1\ngm GM5\ngm GM3\nshow MainPanel\nshow ReplayPanel\n");
            Assert.Contains("> show MainPanel\nno MainPanel\n> show ReplayPanel\nReplayPanel\n", output);
            Assert.IsType<BravoMomentReplayData>(SavedData(dir)["BravoMomentReplayData"]);
        }

        /// <summary>
        /// Reads LocalData.cfg from the data directory as a BinaryFormatter-serialized string-keyed
        /// dictionary; throws if the file does not exist.
        /// </summary>
        static Dictionary<string, object> SavedData(string dir)
        {
            using (var file = File.OpenRead(Path.Combine(dir, "LocalData.cfg")))
            {
                return (Dictionary<string, object>)new BinaryFormatter().Deserialize(file);
            }
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another, which matters because these tests
    /// change global Application state and shared singletons.
    /// </summary>
    [Collection("InProcess")]
    public class SceneAndToolsInProcessTests
    {
        [Fact]
        public void UtilsHashTimeRoundingAndDataPath()
        {
            string file = Path.Combine(Example.NewDataDir(), "abc.txt");
            File.WriteAllText(file, "abc");

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.md5file(file));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.md5file(file, out long size));
            Assert.Equal(3, size);
            // A missing file surfaces as a plain Exception whose message wraps the underlying file
            // error.
            Assert.StartsWith("md5file() fail, error:Could not find file", Assert.Throws<Exception>(() => Utils.md5file(file + "x")).Message);
            // GetTimeStamp returns Unix seconds by default and Unix milliseconds when passed
            // false; each range allows about one second of drift.
            Assert.InRange(Utils.GetTimeStamp() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 1);
            Assert.InRange(Utils.GetTimeStamp(false) - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 1000);
            // Halves round away from zero: 2.5→3 and -2.5→-3, unlike banker's rounding, which
            // would give 2 and -2. Meanwhile 1.4→1 and -1.6→-2.
            Assert.Equal(new[] { 3, -3, 1, -2 }, new[] { 2.5f, -2.5f, 1.4f, -1.6f }.Select(Utils.RoundToInt));
            // DataPath lower-cases the product name and joins persistentDataPath, that name and
            // the version, ending with a slash. persistentDataPath is restored afterwards.
            string path = Application.persistentDataPath;
            Application.persistentDataPath = "/d";
            Application.productName = "My Game";
            Application.version = "2.0";
            Assert.Equal("/d/my game/2.0/", Utils.DataPath);
            Application.persistentDataPath = path;
        }

        /// <summary>
        /// There is one shift per quad: three on the first line (a, b and the newline) and two on
        /// the second. With spacing 2, left alignment moves glyphs right by 2 per index, centre
        /// alignment spreads them around the line's middle, and right alignment pulls them left so
        /// the last glyph stays put.
        /// </summary>
        [Theory]
        [InlineData(TextAnchor.UpperLeft, 0, 2, 4, 0, 2)]
        [InlineData(TextAnchor.MiddleCenter, -2, 0, 2, -1, 1)]
        [InlineData(TextAnchor.LowerRight, -4, -2, 0, -2, 0)]
        public void TextSpacingSpreadsEachLineAndKeepsItsAlignment(TextAnchor alignment, params int[] shifts)
        {
            GameObject go = new GameObject("Spaced");
            Text text = go.AddComponent<Text>();
            text.text = "ab\ncd";
            text.alignment = alignment;
            go.AddComponent<TextSpacing>()._textSpacing = 2;
            var vh = new VertexHelper();
            // Builds five quads, each 8 wide and 9 tall. Quads 0–2 sit on the first line at y=40
            // and quads 3–4 on the second line at y=20, each line starting at x=10 and stepping by
            // 10.
            for (int c = 0; c < 5; c++)
            {
                float x = 10 + 10 * (c < 3 ? c : c - 3), y = c < 3 ? 40 : 20;
                vh.AddUIVertexQuad(new[] { V(x, y), V(x, y + 9), V(x + 8, y + 9), V(x + 8, y) });
            }
            var empty = new VertexHelper();

            // Every mesh effect on the object runs on the filled mesh and on a mesh with no
            // vertices, which must stay empty.
            foreach (BaseMeshEffect effect in go.GetComponents<BaseMeshEffect>())
            {
                effect.ModifyMesh(vh);
                effect.ModifyMesh(empty);
            }

            var after = new UIVertex();
            for (int i = 0; i < 20; i++)
            {
                int c = i / 4;
                vh.PopulateUIVertex(ref after, i);
                // Vertices 2 and 3 of each quad form its right edge, hence the extra 8.
                Assert.Equal(10 + 10 * (c < 3 ? c : c - 3) + (i % 4 >= 2 ? 8 : 0) + shifts[c], after.position.x, 3);
            }
            Assert.Equal(0, empty.currentVertCount);
            // Destroy takes effect at the end of a frame, so one frame is run before the test
            // returns.
            UnityEngine.Object.Destroy(go);
            StandIn.RunFrames(1);
        }

        static UIVertex V(float x, float y) => new UIVertex { position = new Vector3(x, y, 0) };

        [Fact]
        public void SwipeSendsOneKeyForItsDirectionPastTenPixels()
        {
            var keys = new List<KeyCode>();
            Action<KeyCode> listen = keys.Add;
            EventManager.Instance.RegisterEventHandler(EventType.OnSomeKeyDown, listen);
            // The last swipe moves (6,8), which is under ten on each axis and exactly ten long,
            // and it must send nothing. Each of the other swipes has one axis at 30 and yields D,
            // A, W and S in turn.
            foreach ((float dx, float dy) in new[] { (30f, 5f), (-30f, 5f), (5f, 30f), (5f, -30f), (6f, 8f) })
            {
                var from = new Vector3(100, 100, 0);
                var to = new Vector3(100 + dx, 100 + dy, 0);
                // Each gesture is released, pressed at the start, held at the end for two frames,
                // then released. InputManager.Update is called by hand after each frame.
                foreach ((bool held, Vector3 at) in new[] { (false, from), (true, from), (true, to), (true, to), (false, to) })
                {
                    Input.SetMouse(held, at);
                    StandIn.RunFrames(1);
                    InputManager.Instance.Update();
                }
            }
            EventManager.Instance.UnRegisterEventHandler(EventType.OnSomeKeyDown, listen);

            Assert.Equal(new[] { KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.S }, keys);
        }
    }
}

/*
 * Walks the tutorial twice. One pass is a scripted program run that checks each GuidePanel node,
 * the final board and score, and that a second start skips the tutorial. The other pass drives
 * GuiderManager in process with guide-panel and grid events. Its helpers read the single active
 * GuidePanel child as the current node, advance with guide clicks one frame apart, and tap cells
 * only after checking that the manager accepts exactly that cell and rejects the next one.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.managers.guidermgr;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.managers.uimgr;
using Core.Events;
using UnityEngine;
using Xunit;
using EventType = Core.Events.EventType;

namespace Program.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Turns a space-separated list such as "20 29" into one click grid_N command per cell.
        /// </summary>
        static string Taps(string cells) => string.Concat(cells.Split(' ').Select(c => $"click grid_{c}\n"));

        [Fact]
        public void NewUserRunsTheTutorialAndTheNextStartHasNone()
        {
            string dir = Example.NewDataDir();
            // Clicking grid_29 and MenuBtn during the second step must leave NewSecondStep on its
            // first tip, so taps that are not part of the guide do not advance it.
            string o = Example.Run(dir, "click Loading\nwait 1\nshow GuidePanel\nclick BackGround\nshow GuidePanel\nclick BackGround\n"
                + "click grid_29\nclick MenuBtn\nshow GuidePanel\n" + Taps("20 29 38 47 19 21") + "wait 2\nshow GuidePanel\nclick BackGround\n"
                + Taps("39 30 48 57 56 58") + "wait 2\n" + Taps("40 31 49 32 23 14") + "wait 2\nshow GuidePanel\nclick BackGround\n"
                + "wait 2.7\nshow GuidePanel\nclick BackGround\nclick BackGround\nclick BackGround\nshow\nclick MenuBtn\n").Replace("\r", "");

            Assert.Contains("GuidePanel\n  FirstStep\n    step_1\n", o);
            Assert.Contains("GuidePanel\n  FirstStep\n    step_2\n", o);
            Assert.Contains("> click grid_29\n> click MenuBtn\n> show GuidePanel\nGuidePanel\n  NewSecondStep\n    arrow pos=(6.5,-4.3)\n    tip_1\n", o);
            Assert.Contains("GuidePanel\n  NewThirdStep\n    BackGround\n    step_2\n", o);
            Assert.Contains("GuidePanel\n  NewFifthStep\n    BackGround\n    step_2\n", o);
            Assert.Contains("GuidePanel\n  NewSixthStep\n    step_2\n", o);
            // end is the output of the final show: the guide is gone, the score is 1200, nine
            // cells are coloured, grid_39 is back to normal, and MenuBtn plays its button sound.
            string end = Example.After(o, "show");
            Assert.DoesNotContain("GuidePanel", end);
            Assert.Contains("ScoreText_1 \"1200\"", end);
            Assert.Equal(9, Regex.Matches(end, @"grid_\d+ \[(Red|Blue|Yellow) a=1\]").Count);
            Assert.Contains("grid_39 [normal a=1]", end);
            Assert.Contains("> click MenuBtn\nsound button", end);

            // Runs again on the same directory, so whatever the first run saved applies:
            // GuidePanel no longer appears and the prompt text is shown instead.
            string again = Example.Run(dir, "click Loading\nwait 1\nshow\n");
            Assert.DoesNotContain("GuidePanel", again);
            Assert.Contains("继续上一局?", again);
        }
    }

    [Collection("InProcess")]
    public class TutorialRuleTests
    {
        static GuiderManager G => GuiderManager.Instance;

        static string Node()
        {
            Transform p = UIManager.Instance.GetOpenUI("GuidePanel")?.transform;
            // Single throws unless exactly one child is active, so every step must show one node;
            // null means the panel is not open.
            return p == null ? null : Enumerable.Range(0, p.childCount).Select(p.GetChild).Single(t => t.gameObject.activeSelf).name;
        }

        /// <summary>
        /// Runs one frame per click so each guide step can react before the next click arrives.
        /// </summary>
        static void Click(int n)
        {
            for (int i = 0; i < n; i++)
            {
                EventManager.Instance.SendEvent(EventType.Logic_OnClickGuidePanel);
                StandIn.RunFrames(1);
            }
        }

        static void Tap(params int[] cells)
        {
            foreach (int c in cells)
            {
                // Checking the cell after c first proves that only the exact expected cell is
                // accepted before the tap is sent.
                Assert.False(G.CheckIsClickCorrect(c + 1));
                Assert.True(G.CheckIsClickCorrect(c));
                EventManager.Instance.SendEvent(EventType.Logic_OnClickGrid, c);
            }
        }

        [Fact]
        public void GuiderManagerRunsItsNodesInOrderAndAcceptsOnlyTheNextCell()
        {
            // A fresh data directory has no HasFinishGuide entry, so GameRoot starts the guide;
            // two frames let its start-up run.
            Application.persistentDataPath = Example.NewDataDir();
            new GameObject("GameRoot").AddComponent<GameRoot>();
            new GameObject("Canvas", typeof(RectTransform));
            StandIn.RunFrames(2);

            Assert.True(G.GetIsInGuide());
            Assert.Equal("FirstStep", Node());
            Assert.False(G.CheckIsClickCorrect(20));
            Click(2);
            Assert.Equal("NewSecondStep", Node());
            Tap(20, 29, 38, 47, 19, 21);
            // After the six taps, the last tip of the second step is showing, and 120 frames later
            // the guide moves on.
            Assert.True(UIManager.Instance.GetOpenUI("GuidePanel").transform.Find("NewSecondStep/tip_7").gameObject.activeSelf);
            StandIn.RunFrames(120);
            Assert.Equal("NewThirdStep", Node());
            Assert.False(G.CheckIsClickCorrect(39));
            Click(1);
            Assert.Equal("NewFourthStep", Node());
            Tap(39, 30, 48, 57, 56, 58);
            StandIn.RunFrames(120);
            Tap(40, 31, 49, 32, 23);
            // Score calculation stays held back until cell 14, the final tap of this round, is
            // accepted.
            Assert.False(G.CheckIsStopGuideCalculateScore());
            Tap(14);
            Assert.True(G.CheckIsStopGuideCalculateScore());
            StandIn.RunFrames(120);
            Assert.Equal("NewFifthStep", Node());
            Click(1);
            StandIn.RunFrames(160);
            Assert.Equal("NewSixthStep", Node());
            // In the last node, and after the guide ends, no grid cell is accepted; finishing
            // stores HasFinishGuide as true.
            Assert.False(G.CheckIsClickCorrect(14));
            Click(3);
            Assert.False(G.GetIsInGuide());
            Assert.Null(Node());
            Assert.False(G.CheckIsClickCorrect(14));
            Assert.True(LocalDataManager.Instance.ReadLocalData<bool>("HasFinishGuide"));

            UIManager.Instance.CloseUIPanel("MainPanel");
            Application.Quit();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Logic;
using Assets.Scripts.managers.guidermgr;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.managers.timermgr;
using Assets.Scripts.utility.Singleton;
using Xunit;
using Color = Assets.Scripts.Logic.Color;

namespace Program.Tests
{
    /// <summary>Replays of the last game and of its best move, from the game-over panel.</summary>
    [Collection("InProcess")]
    public class ReplayTests
    {
        // The cross of six taps whose top cell is the given one (Blue_Yellow_Red: top blue).
        private static string Cross(int top)
        {
            return string.Concat(new[] { 0, 9, 18, 27, -1, 1 }.Select(d => $"click grid_{top + d}\n"));
        }

        private static string Board(string screen)
        {
            return string.Join(" ", Regex.Matches(screen, @"grid_\d+ \[(Red|Yellow|Blue) a=1\]").Select(m => m.Value));
        }

        [Fact]
        public void BothReplaysFollowTheBravoStartGameAndGoBackToTheGameOverPanel()
        {
            string dir = Example.NewDataDir();
            Example.WriteLocalData(dir, new Dictionary<string, object> { { "HasFinishGuide", true } });
            string end = "click MenuBtn\nclick EndGameBtn\nwait 3\nshow GameOverPanel\n";
            string script = "click Loading\nwait 1\n" + Cross(20) + "wait 3\n" + end
                + "click AgainBtn2\nclick okBtn\nwait 1\nshow GridRoot\n"
                + Cross(40) + "wait 3\nshow GridRoot\n" + Cross(20) + "wait 3\n" + end
                + "click ReplayBtn\nshow Canvas\nwait 4\nclick grid_31\nclick PauseBtn\nshow GridRoot\nwait 3\nshow GridRoot\n"
                + "click PauseBtn\nwait 6\nshow GridRoot\nclick SpeedBtn\nclick SpeedBtn\nshow SpeedText\nwait 6\nshow Canvas\n"
                + "click BravoMomentBtn\nshow GridRoot\nwait 6\nshow GridRoot\nclick EndBtn\nshow Canvas\n";
            string[] shows = Regex.Split(Example.Run(dir, script), "\n> ").Where(b => b.StartsWith("show")).ToArray();

            // A game without a clearing has no best move.
            Assert.Contains("NoBravoMoment", shows[0]);
            Assert.DoesNotContain("精彩瞬间", shows[0]);

            // The Bravo start: eight red cells; the cross at 40 clears them all.
            string start = Board(shows[1]);
            Assert.Equal(8, Regex.Matches(start, "Red").Count);
            string afterBravo = Board(shows[2]);
            Assert.Equal("grid_40 [Blue a=1] grid_49 [Yellow a=1] grid_58 [Blue a=1] grid_67 [Yellow a=1]", afterBravo);
            Assert.Contains("精彩瞬间", shows[3]);

            // Normal replay: from the start board, a tap on it changes nothing, pause holds it.
            Assert.DoesNotContain("GameOverPanel", shows[4]);
            Assert.DoesNotContain("RevertBtn", shows[4]);
            Assert.Contains("CurStepText \"·1·\"", shows[4]);
            Assert.Equal(start, Board(shows[4]));
            Assert.Contains("grid_58 [Blue_Select a=1]", shows[5]);
            Assert.Equal(shows[5], shows[6]);
            Assert.Equal(afterBravo, Board(shows[7]));
            Assert.Contains("SpeedText \"4×\"", shows[8]);
            Assert.Contains("精彩瞬间", shows[9]);
            Assert.DoesNotContain("ReplayPanel", shows[9]);

            // Best-move replay: the board before the Bravo, its taps, then EndBtn.
            Assert.Equal(start, Board(shows[10]));
            Assert.Contains("grid_67 [Yellow_Select a=1]", shows[11]);
            Assert.Contains("GameOverPanel", shows[12]);
            Assert.DoesNotContain("ReplayPanel", shows[12]);
        }

        [Fact]
        public void ReplayStartsAreTheBoardsTheGameStartedFrom()
        {
            TSingleton<GuiderManager>.Instance.Init();

            // A continued game whose first move is its best: it starts from the saved board.
            var save = new GameSaveData { roundNum = 3, curCubeType = CubeType.Blue_Yellow_Red, nextCubeType = CubeType.Blue_Yellow_Red };
            save.gridRecordList.Add(Tuple.Create(22, Color.Red));
            save.gridRecordList.Add(Tuple.Create(23, Color.Red));
            var logic = new GameLogic();
            logic.TryRecoverToLastGame(save, null, null);
            foreach (int d in new[] { 0, 9, 18, 27, -1, 1 })
            {
                logic.OnPlayerSelectGrid(20 + d);
            }
            BravoMomentReplayData bravo = logic.GetBravoMomentReplayData();
            Assert.Equal(100, bravo.maxScoreInOneOp);
            Assert.Equal(3, bravo.replayStartData.roundNum);
            Assert.Equal(new[] { 22, 23 }, bravo.replayStartData.gridRecordList.Select(t => t.Item1));
            Assert.Equal(new List<int> { 20, 29, 38, 47, 19, 21 }, bravo.opList);

            // A Bravo start: the replay starts from its eight red cells and cubes.
            logic.FirstRound(false);
            logic.OnNewGame(true);
            logic.FirstRound(true);
            logic.lookOverAd();
            GameSaveData replayStart = logic.GetReplayData().replayStartData;
            Assert.Equal(8, replayStart.gridRecordList.Count(t => t.Item2 == Color.Red));
            Assert.Equal(CubeType.Blue_Yellow_Red, replayStart.curCubeType);
            TSingleton<TimerManager>.Instance.Destroy();
        }
    }
}

/*
 * Calls the game's rule classes in-process instead of playing scripts. The test cases cover
 * selecting a cube's cells on a CubeExpander, finding and clearing colour areas and spotting game
 * over on a ChessBoard, and scoring through GameLogic. They also cover restoring a round with
 * ChessboardReverter and keeping the leaderboard and local data on disk. Tests that build a
 * GameLogic first init the GuiderManager singleton and destroy the TimerManager singleton at the
 * end. Tests that write files first point UnityEngine.Application.persistentDataPath at a new
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Assets.Scripts.Logic;
using Assets.Scripts.managers.guidermgr;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.managers.timermgr;
using Assets.Scripts.SavaData;
using Assets.Scripts.utility.Singleton;
using Xunit;
using Color = Assets.Scripts.Logic.Color;

namespace Program.Tests
{
    /// <summary>Rules of placing, clearing, scoring, undo, game over and saving, called in-process.</summary>
    [Collection("InProcess")]
    public class RuleTests
    {
        // The tutorial's cross: a top cell, three below it, one left and one right of the top.
        private static readonly int[] Cross = { 0, 9, 18, 27, -1, 1 };

        /// <summary>
        /// Every expander here works with a current cube of Blue_Yellow_Red, so six cells tapped in
        /// the order of Cross are painted blue, yellow, blue, yellow, red, red.
        /// </summary>
        private static CubeExpander Expander(ChessBoard board)
        {
            var expander = new CubeExpander(board);
            expander.SetCurCube(new Cube(CubeType.Blue_Yellow_Red));
            return expander;
        }

        [Fact]
        public void CubeExpanderSelectsCancelsAndRefusesTaps()
        {
            var board = new ChessBoard(9, 9);
            // Red at 11 blocks the cell above 20, so after tapping 20 only 19, 21 and 29 are
            // offered.
            board.FindGrid(11).SetColor(Color.Red);
            var expander = Expander(board);

            Assert.Equal(GridOp.Select, expander.OnSelectGrid(20));
            Assert.Equal(new[] { 19, 21, 29 }, expander.GetCanSelectGridIndexList().Select(g => g.GetGridIndex()).OrderBy(i => i));
            Assert.Equal(GridOp.Exception, expander.OnSelectGrid(40));
            Assert.Equal(GridOp.Select, expander.OnSelectGrid(29));
            Assert.Equal(GridOp.Select, expander.OnSelectGrid(38));
            // Tapping 29, which is selected but not last, is refused with Exception. Tapping the
            // last cell, 38, gives Cancel, and tapping the first cell, 20, gives CancelAll.
            Assert.Equal(GridOp.Exception, expander.OnSelectGrid(29));
            Assert.Equal(GridOp.Cancel, expander.OnSelectGrid(38));
            Assert.Equal(new List<int> { 20, 29 }, expander.GetSelectGridIndexList());
            Assert.Equal(GridOp.CancelAll, expander.OnSelectGrid(20));

            expander.Clear();
            foreach (int d in Cross.Take(5))
            {
                Assert.Equal(GridOp.Select, expander.OnSelectGrid(20 + d));
            }
            // Five cells of the cross are not yet a valid cube; the sixth, 21, completes it.
            Assert.False(expander.CheckIsValidCube());
            Assert.Equal(GridOp.Select, expander.OnSelectGrid(21));
            Assert.True(expander.CheckIsValidCube());
            Assert.Equal(new[] { Color.Blue, Color.Yellow, Color.Blue, Color.Yellow, Color.Red, Color.Red },
                expander.GetSelectGridList().Select(s => s.GetColor()));
            // Once six cells are selected, any further tap is refused. This includes 12, which
            // borders cell 21.
            Assert.Equal(GridOp.Exception, expander.OnSelectGrid(12));
            Assert.Equal(GridOp.Exception, expander.OnSelectGrid(80));
            Assert.Equal(6, expander.GetSelectGridCount());
        }

        [Fact]
        public void ColorAreaClearsRunsOfThreeOrMoreInARowOrColumn()
        {
            var board = new ChessBoard(9, 9);
            // The red areas are the row 0-2 and the block 65, 72, 73, 74. The blue area is row 6-8
            // joined to column 8-17-26. Yellow has only two cells, 36 and 37.
            var cells = new Dictionary<Color, int[]>
            {
                [Color.Red] = new[] { 0, 1, 2, 72, 73, 74, 65 },
                [Color.Blue] = new[] { 6, 7, 8, 17, 26 },
                [Color.Yellow] = new[] { 36, 37 },
            };
            foreach (var pair in cells)
            {
                foreach (int i in pair.Value)
                {
                    board.FindGrid(i).SetColor(pair.Key);
                }
            }

            // The results are keyed by each area's smallest index, and the red block is therefore
            // found under 65.
            var cleared = board.GetColorAreaList().ToDictionary(a => a.GetGridIndexList().Min(),
                a => a.GetEliminateGridList(ref board).Select(g => g.GetGridIndex()).OrderBy(i => i).ToArray());

            Assert.Equal(new[] { 0, 1, 2 }, cleared[0]);
            // Both runs of the blue area are cleared, and 8 is shared by the row and the column,
            // so the result is all five cells.
            Assert.Equal(new[] { 6, 7, 8, 17, 26 }, cleared[6]);
            Assert.Empty(cleared[36]);
            // Only the row 72-74 is cleared. Cell 65 stays because its column run, 65 and 74, has
            // just two cells.
            Assert.Equal(new[] { 72, 73, 74 }, cleared[65]);
        }

        /// <summary>
        /// Restores a save with the given combo, score and cells, in which both cubes are
        /// Blue_Yellow_Red, and places the cross at 20 with six OnPlayerSelectGrid calls.
        /// GuiderManager is initialised before the GameLogic is created.
        /// </summary>
        private static GameLogic Placed(int combo, int score, params (int, Color)[] cells)
        {
            TSingleton<GuiderManager>.Instance.Init();
            var save = new GameSaveData { combo = combo, totalScore = score, roundNum = 1 };
            save.curCubeType = save.nextCubeType = CubeType.Blue_Yellow_Red;
            save.gridRecordList.AddRange(cells.Select(c => Tuple.Create(c.Item1, c.Item2)));
            var logic = new GameLogic();
            logic.TryRecoverToLastGame(save);
            Place(logic, 20);
            return logic;
        }

        private static void Place(GameLogic logic, int top)
        {
            foreach (int d in Cross)
            {
                logic.OnPlayerSelectGrid(top + d);
            }
        }

        [Fact]
        public void GameLogicScoresLinesWithColourAndComboFactors()
        {
            // The cross at 20 paints 20 38 blue, 29 47 yellow, 19 21 red.
            GameLogic four = Placed(0, 0, (22, Color.Red), (23, Color.Red), (24, Color.Red));
            // The run of four adds 200 and raises combo from 0 to 1, and the four cleared cells
            // leave the save.
            Assert.Equal(200, four.GetTotalScore());
            Assert.Equal(1, four.GetSaveGameData().combo);
            Assert.Equal(new[] { 19, 20, 29, 38, 47 }, four.GetSaveGameData().gridRecordList.Select(t => t.Item1).OrderBy(i => i));

            // The red run 21-23 together with the yellow column 47-56-65 scores 400.
            Assert.Equal(400, Placed(0, 0, (22, Color.Red), (23, Color.Red), (56, Color.Yellow), (65, Color.Yellow)).GetTotalScore());
            // The run 21-23 alone scores 200 from combo 1, so 1000 becomes 1200. From combo 4 it
            // scores 300.
            Assert.Equal(1200, Placed(1, 1000, (22, Color.Red), (23, Color.Red)).GetTotalScore());
            Assert.Equal(300, Placed(4, 0, (22, Color.Red), (23, Color.Red)).GetTotalScore());

            // Red 34 and 43 make no run with the cross at 20. The placement therefore scores
            // nothing and drops combo from 2 to 0.
            GameLogic reset = Placed(2, 0, (34, Color.Red), (43, Color.Red));
            Assert.Equal(0, reset.GetTotalScore());
            Assert.Equal(0, reset.GetSaveGameData().combo);
            Place(reset, 24);
            // The cross at 24 paints 25 red, which completes the column 25-34-43 worth 100 from
            // combo 0.
            Assert.Equal(100, reset.GetTotalScore());
            TSingleton<TimerManager>.Instance.Destroy();
        }

        /// <summary>
        /// Paints every cell red except the given indices.
        /// </summary>
        private static ChessBoard BoardWithEmpty(params int[] empty)
        {
            var board = new ChessBoard(9, 9);
            foreach (Grid grid in board.GetAllGrid().Where(g => !empty.Contains(g.GetGridIndex())))
            {
                grid.SetColor(Color.Red);
            }
            return board;
        }

        [Fact]
        public void ChessBoardIsOverWhenNoEmptyAreaHoldsTheCube()
        {
            // The five boards are an empty one and a gap shaped exactly like the cross, both still
            // playable. The three full ones leave only five cells of the cross, a two-by-three
            // block or a row of six.
            int[] cross = Cross.Select(d => 20 + d).ToArray();
            var cases = new (ChessBoard, bool)[]
            {
                (new ChessBoard(9, 9), false),
                (BoardWithEmpty(cross), false),
                (BoardWithEmpty(cross.Take(5).ToArray()), true),
                (BoardWithEmpty(0, 1, 2, 9, 10, 11), true),
                (BoardWithEmpty(36, 37, 38, 39, 40, 41), true),
            };
            var path = new List<int>();
            foreach (var (board, over) in cases)
            {
                var expander = Expander(board);
                // The same path list is passed for every board.
                Assert.Equal(over, board.CheckIsGameOver(path, ref expander));
                // When the cube fits, CheckIsGameOver leaves the expander with six selected cells;
                // when it does not, none are left selected.
                Assert.Equal(over ? 0 : 6, expander.GetSelectGridCount());
                if (board == cases[1].Item1)
                {
                    // For the cross-shaped gap, the path holds exactly the gap's cells.
                    Assert.Equal(cross.OrderBy(i => i), path.OrderBy(i => i));
                }
            }
        }

        [Fact]
        public void ReverterRestoresTheRecordedRoundOnceARound()
        {
            var board = new ChessBoard(9, 9);
            var expander = Expander(board);
            var reverter = new ChessboardReverter();
            // Nothing has been recorded yet, so no revert is possible.
            Assert.False(reverter.CheckCanRevert());

            board.FindGrid(5).SetColor(Color.Red);
            Cube cur = new Cube(CubeType.Red_Blue_Yellow), next = new Cube(CubeType.Yellow_Red_Blue);
            // The reverter records the cube pair, every cell and a score of 300. The board and the
            // expander's next cube are then changed so that the revert has something to undo.
            reverter.OnRecordCube(cur, next);
            reverter.OnRecordAllGrid(ref board);
            reverter.OnRecordScore(300);
            board.FindGrid(5).ClearGrid();
            board.FindGrid(6).SetColor(Color.Blue);
            expander.SetNextCube(new Cube(CubeType.Blue_Red_Yellow));

            Assert.True(reverter.CheckCanRevert());
            reverter.OnRevertChessboard(ref board, ref expander);
            Assert.Equal(Color.Red, board.FindGrid(5).GetColor());
            Assert.Equal(Color.None, board.FindGrid(6).GetColor());
            // The revert puts the recorded cube objects themselves back into the expander.
            Assert.Same(cur, expander.GetCurCube());
            Assert.Same(next, expander.GetNextCube());
            Assert.Equal(300, reverter.GetRecordScore());
            // A revert is used up until OnNextRound allows another one, and OnFirstRound takes
            // that away again.
            Assert.False(reverter.CheckCanRevert());
            reverter.OnNextRound();
            Assert.True(reverter.CheckCanRevert());
            reverter.OnFirstRound();
            Assert.False(reverter.CheckCanRevert());
        }

        [Fact]
        public void LeaderboardAddsOnlyTopTenScoresAndKeepsTheirRanksInItsFile()
        {
            UnityEngine.Application.persistentDataPath = Example.NewDataDir();
            // LeaderboardDataCom is built through Activator with nonPublic set to true, and it
            // loads its file inside that constructor call.
            var board = (LeaderboardDataCom)Activator.CreateInstance(typeof(LeaderboardDataCom), true);

            // AddData returns the rank the score takes: 500 is 1st, 300 is 2nd and 800 is 1st.
            // Each of 1000 to 1500 then goes in at 1st, which gives nine entries.
            Assert.Equal(1, board.AddData(500));
            Assert.Equal(2, board.AddData(300));
            Assert.Equal(1, board.AddData(800));
            for (int score = 1000; score <= 1500; score += 100)
            {
                Assert.Equal(1, board.AddData(score));
            }
            // 200 takes 10th place, the last one. 100 would be 11th, so it is left out and the
            // count stays at 10.
            Assert.Equal(10, board.AddData(200));
            Assert.Equal(11, board.AddData(100));
            Assert.Equal(10, board.GetData.Count);

            var reloaded = (LeaderboardDataCom)Activator.CreateInstance(typeof(LeaderboardDataCom), true);
            Assert.Equal(new[] { 1500, 1400, 1300, 1200, 1100, 1000, 800, 500, 300, 200 },
                reloaded.GetData.OrderBy(d => d.top).Select(d => d.cnt));
            Assert.Equal("player1", reloaded.GetData.Single(d => d.cnt == 500).name);
            // A second instance reads the same file back with names and ranks. Ranks come out in
            // score order, and the first score added, 500, keeps the name player1. GetRank(1000)
            // is 7, behind the stored 1000, in the same way that a later tie ranks lower on the
            // leaderboard screen.
            Assert.Equal(7, reloaded.GetRank(1000));

            using (FileStream file = File.Create(Path.Combine(UnityEngine.Application.persistentDataPath, "LeaderboardData.fun")))
            {
                // The file is overwritten with a List<string> in place of the entry list.
                new BinaryFormatter().Serialize(file, new List<string> { "player1" });
            }
            // Loading that list makes the constructor fail with a SerializationException, which
            // Activator wraps in a TargetInvocationException.
            var refused = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(typeof(LeaderboardDataCom), true));
            Assert.IsType<SerializationException>(refused.InnerException);
        }

        [Fact]
        public void LocalDataIsSavedBeforeDestroyAndReadBackOnInit()
        {
            string dir = Example.NewDataDir();
            UnityEngine.Application.persistentDataPath = dir;
            var data = TSingleton<LocalDataManager>.Instance;
            data.Init();
            data.OnAllManagerInit();
            // Before anything is written, ReadLocalData returns the given default, 7, or
            // default(T), which is false for a bool.
            Assert.Equal(7, data.ReadLocalData("HistoryHighScore", 7));
            Assert.False(data.ReadLocalData<bool>("HasFinishGuide"));

            data.WriteLocalData("HistoryHighScore", 1234);
            var save = new GameSaveData { totalScore = 500, roundNum = 3, nextCubeType = CubeType.Red_Yellow_Blue };
            save.gridRecordList.Add(Tuple.Create(5, Color.Red));
            data.WriteLocalData("GameSaveData", save);
            // BeforeAllManagerDestroy is what writes the data to disk. After Destroy, a new
            // OnAllManagerInit reads the high score and the GameSaveData back with their cells.
            data.BeforeAllManagerDestroy();
            data.Destroy();

            data.OnAllManagerInit();
            Assert.Equal(1234, data.ReadLocalData<int>("HistoryHighScore"));
            GameSaveData read = data.ReadLocalData<GameSaveData>("GameSaveData");
            Assert.Equal((500, 3, CubeType.Red_Yellow_Blue), (read.totalScore, read.roundNum, read.nextCubeType));
            Assert.Equal(Tuple.Create(5, Color.Red), read.gridRecordList.Single());

            // When LocalData.cfg holds text that is not a serialised dictionary, the next init
            // does not throw and reads return their defaults, here 0.
            File.WriteAllText(Path.Combine(dir, "LocalData.cfg"), "broken");
            data.OnAllManagerInit();
            Assert.Equal(0, data.ReadLocalData<int>("HistoryHighScore"));
        }
    }
}

/*
 * Plays the game through scripts that start from a save written by Saved, which holds the score,
 * the combo, round 1, the coloured cells and the current and next cube types. Play prepends the
 * load and the okBtn tap that accepts the saved game, then splits the output on "> show". Net,
 * NetBeside, Lines and Full are combined so that a placement clears lines, clears nothing or fills
 * the board. The tests check what the screens, sounds and saved files show after selection,
 * clearing, undo, hints, game over, a new game and a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Assets.Scripts.Logic;
using Assets.Scripts.managers.localdatamgr;
using Xunit;

namespace Program.Tests
{
    /// <summary>Placing cubes, clearing, undo, hints, game over, a new game and saved progress, played through the example from a saved game (cubes Blue_Yellow_Red, then Red_Blue_Yellow).</summary>
    public class PlayTests
    {
        // A valid cube net; with Blue_Yellow_Red it paints 20 B, 29 Y, 38 B, 47 Y, 19 R, 21 R.
        const string Net = "click grid_20\nclick grid_29\nclick grid_38\nclick grid_47\nclick grid_19\nclick grid_21\n";
        // Red column 10-19-28 and yellow row 29-30-31 once the net is placed.
        const string Lines = "10R 28R 30Y 31Y";
        // The same net four cells to the right, away from the Lines.
        const string NetBeside = "click grid_24\nclick grid_33\nclick grid_42\nclick grid_51\nclick grid_23\nclick grid_25\n";

        /// <summary>
        /// Each cell token is an index followed by one colour letter. c[..^1] is parsed as the
        /// index, and c[^1] picks the first Color whose name starts with that letter, so "28R"
        /// becomes cell 28 with the first Color starting with R.
        /// </summary>
        static string Saved(int score, string cells, int combo = 0)
        {
            string dir = Example.NewDataDir();
            // A current cube of Blue_Yellow_Red makes Net paint as its comment says, and
            // Red_Blue_Yellow becomes the NextCube after the first placement.
            var save = new GameSaveData { totalScore = score, roundNum = 1, combo = combo, curCubeType = CubeType.Blue_Yellow_Red, nextCubeType = CubeType.Red_Blue_Yellow };
            foreach (string c in cells.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                save.gridRecordList.Add(Tuple.Create(int.Parse(c[..^1]), Enum.GetValues<Color>().First(v => v.ToString()[0] == c[^1])));
            }
            // The save is stored under GameSaveData next to HasFinishGuide, in the same local-data
            // dictionary that the last test reads back from LocalData.cfg.
            Example.WriteLocalData(dir, new Dictionary<string, object> { { "HasFinishGuide", true }, { "GameSaveData", save } });
            return dir;
        }

        // Every cell but the net's, coloured without three in a line: placing the net ends the game.
        static string Full() => string.Join(" ", Enumerable.Range(0, 81).Except(new[] { 20, 29, 38, 47, 19, 21 }).Select(i => i + "RYB"[(i / 9 + i % 9) % 3].ToString()));

        // The screens printed by the script's show commands, in order (index 0 is what comes before).
        static string[] Play(string dir, string script) => Example.Run(dir, "click Loading\nwait 1\nclick okBtn\n" + script).Split("> show");

        /// <summary>
        /// Places Net, shows the tip that appears when the board is full, taps OverBtn and shows
        /// the screen two seconds later.
        /// </summary>
        const string GameOver = Net + "wait 2\nshow gameover_tip\nclick OverBtn\nwait 2\nshow\n";

        [Fact]
        public void PlacingACubeSelectsOffersCancelsAndPaintsAfterOneSecond()
        {
            // Taps 20 and 29, then 38 and 47, then 29 again and 80. After that it taps 47, the
            // last cell, and then 20, the first. Finally it places the whole net and shows the
            // board 58 frames and 59 frames after the sixth tap.
            string[] s = Play(Saved(0, ""), "click grid_20\nclick grid_29\nshow GridRoot\nclick grid_38\nclick grid_47\nclick grid_29\nclick grid_80\nshow GridRoot\n"
                + "click grid_47\nshow GridRoot\nclick grid_20\nshow GridRoot\n" + Net + "frames 58\nshow MainPanel\nframes 1\nshow MainPanel\n");

            Assert.Contains("grid_20 [Blue_Select a=1]", s[1]);
            Assert.Contains("grid_29 [Yellow_Select a=1]", s[1]);
            // A selected cell is drawn at alpha 1, and a cell that may be tapped next is drawn at
            // alpha 0.3.
            Assert.Contains("grid_38 [Blue_Select a=0.3]", s[1]);
            Assert.Contains("grid_29 [Yellow_Select a=1]", s[2]);
            // Tapping 29, which is not the last selected cell, and 80, which is not next to the
            // selection, changes nothing.
            Assert.Contains("grid_80 [normal a=1]", s[2]);
            // Tapping the last selected cell, 47, takes it back and offers it again at alpha 0.3.
            Assert.Contains("grid_47 [Yellow_Select a=0.3]", s[3]);
            // Tapping the first cell, 20, clears the whole selection.
            Assert.DoesNotContain("_Select", s[4]);
            Assert.Contains("grid_21 [Red_Select a=1]", s[5]);
            // The cells stay in their selected look for 58 frames after the sixth tap and are
            // painted on the 59th. The counters then move to round 2 and the next cube comes
            // forward.
            Assert.Contains("grid_21 [Red a=1]", s[6]);
            Assert.Contains("CurStepText \"·2·\"", s[6]);
            Assert.Contains("NextStepText \"·3·\"", s[6]);
            Assert.Contains("NextCube [Red_Blue_Yellow a=1]", s[6]);
        }

        [Fact]
        public void LinesClearWithScorePraiseAndEffectsThatGo()
        {
            // With combo 1 saved, Net finishes the red column 10-19-28 and the yellow row
            // 29-30-31.
            string[] s = Play(Saved(500, Lines, combo: 1), Net + "frames 58\nshow Mid\nframes 1\nshow\nwait 1\nshow\n");

            Assert.Contains("ScoreText_1 \"500\"", s[1]);
            Assert.Contains("grid_10 [Red a=1]", s[1]);
            // At frame 58 the score is still 500 and cell 10 is still red. The sound for several
            // lines comes with the 59th frame.
            Assert.EndsWith("> frames 1\nsound eliminate_multi\n", s[1]);
            // two colours (x2), combo 2 (x2): 2 * 2 * (100 + 100), counted up from 500 over half a second
            Assert.Contains("ScoreText_1 \"527\"", s[2]);
            Assert.Contains("ScoreText_2 \"527\"", s[2]);
            Assert.Contains("ScoreText_1 \"1300\"", s[3]);
            Assert.Contains("ScoreText_2 \"1300\"", s[3]);
            Assert.Contains("grid_10 [normal a=1]", s[2]);
            Assert.Contains("PraiseWordParent\n          Great\n", s[2]);
            // GreatNumber "200" is shown twice.
            Assert.Equal(2, Regex.Matches(s[2], "GreatNumber \"200\"").Count);
            Assert.Contains("Combo-2", s[2]);
            Assert.Contains("Effect_Fruit_Disappear", s[2]);
            // After one more second the praise, the combo label and every effect are gone.
            Assert.DoesNotContain("Great", s[3]);
            Assert.DoesNotContain("Combo-2", s[3]);
            Assert.DoesNotContain("Effect_", s[3]);
        }

        [Fact]
        public void UndoThroughTheAdRestoresTheRoundBeforeOnceARound()
        {
            // The first net clears lines and reaches 1300, and NetBeside then clears nothing. Each
            // undo is paid for with an ad tap on RevertBtn.
            string[] s = Play(Saved(500, Lines, combo: 1), Net + "wait 2\n" + NetBeside + "wait 2\n"
                + "click RevertBtn\nshow MainPanel\nclick RevertBtn\nshow MainPanel\n");

            // Undo removes NetBeside but keeps the first net. It also brings back 1300, round 2
            // and the next cube that was shown before NetBeside.
            Assert.Contains("grid_24 [normal a=1]", s[1]);
            Assert.Contains("grid_20 [Blue a=1]", s[1]);
            Assert.Contains("ScoreText_1 \"1300\"", s[1]);
            Assert.Contains("CurStepText \"·2·\"", s[1]);
            Assert.Contains("NextCube [Red_Blue_Yellow a=1]", s[1]);
            // After one undo in a round the ad button is greyed, and the second tap leaves the
            // board as it was.
            Assert.Contains("RevertBtnAdv [none a=1 grey]", s[1]);
            Assert.Contains("grid_20 [Blue a=1]", s[2]);
            Assert.Contains("CurStepText \"·2·\"", s[2]);
        }

        [Fact]
        public void UndoKeepsTheRoundAndComboOfTheMoveItTakesBackAndTheTipEndsTheGameOnce()
        {
            // atTip undoes the move that filled the board while the game-over tip is shown, and
            // then fills it again. combo places NetBeside, which clears nothing, undoes it, and
            // then places the clearing Net.
            string[] atTip = Play(Saved(500, Full()), Net + "wait 2\nclick RevertBtn\nshow MainPanel\n" + GameOver);
            string[] combo = Play(Saved(500, Lines, combo: 1), NetBeside + "wait 2\nclick RevertBtn\n" + Net + "wait 2\nshow Mid\n");

            Assert.Contains("CurStepText \"·1·\"", atTip[1]);
            // The game ends only once: 500 + 10 × 81 = 1310, with nothing counted for the move
            // that was undone.
            Assert.Contains("ScoreText_1 \"1310\"", atTip[3]);
            // The undo brought back combo 1, so the later clearing still scores 800 and reaches
            // 1300.
            Assert.Contains("ScoreText_1 \"1300\"", combo[1]);
        }

        [Fact]
        public void UndoWhileTheScoreCountsSetsItBackAtOnce()
        {
            // The undo comes 62 frames after the sixth tap, while the score is still counting up
            // from 500.
            string[] s = Play(Saved(500, Lines, combo: 1), Net + "frames 62\nclick RevertBtn\nshow Mid\nwait 1\nshow Mid\n");

            Assert.Contains("ScoreText_1 \"500\"", s[1]);
            // The score shows 500 at once and is still 500 a second later, so the count-up does
            // not go on after the undo.
            Assert.Contains("ScoreText_2 \"500\"", s[2]);
        }

        [Fact]
        public void TipsShowWhereTheCubeFitsUntilTheNextTap()
        {
            string[] s = Play(Saved(0, ""), "click grid_40\nclick TipsBtn\nshow GridRoot\nclick grid_80\nshow GridRoot\n");

            // TipsBtn marks six cells where the cube fits and drops the selection of cell 40.
            Assert.Equal(6, Regex.Matches(s[1], @"grid_\d+ \[TipsGrid a=1\]").Count);
            Assert.Contains("grid_40 [normal a=1]", s[1]);
            Assert.DoesNotContain("TipsGrid", s[2]);
            // The next tap removes every hint and starts a new selection at cell 80.
            Assert.Contains("grid_80 [Blue_Select a=1]", s[2]);
        }

        [Fact]
        public void GameOverScoresTheCellsAndKeepsTheHighScoreForTheNextGame()
        {
            string dir = Saved(500, Full());
            string[] s = Play(dir, GameOver + "click AgainBtn\nshow MainPanel\n");

            // The first show is the tip with OverBtn.
            Assert.Contains("OverBtn", s[1]);
            // 500 + 10 for each of the 81 cells
            Assert.Matches("GameOverPanel\n      NewRecord\n(.*\n)*        ScoreText_1 \"1310\"\n      EvaluationText \"啊, 就这...\"", s[2]);
            // The game-over panel is shown without the jiesuan screen and with MainPanel gone.
            Assert.DoesNotContain("jiesuan", s[2]);
            Assert.DoesNotContain("MainPanel", s[2]);
            // The finished game is written to LeaderboardData.fun.
            Assert.True(File.Exists(Path.Combine(dir, "LeaderboardData.fun")));
            // AgainBtn starts at score 0, round 1 and an empty board, and shows the 1310 reached
            // as the history high score.
            Assert.Contains("HistoryHighScoreText \"1310\"", s[3]);
            Assert.Contains("ScoreText_1 \"0\"", s[3]);
            Assert.Contains("CurStepText \"·1·\"", s[3]);
            Assert.Equal(81, Regex.Matches(s[3], @"grid_\d+ \[normal a=1\]").Count);
        }

        [Fact]
        public void BravoStartAfterTheAdHasRedCellsTwoFreeUndosAndItsCube()
        {
            // AgainBtn2 asks for an ad in HintBox2, and okBtn starts the Bravo game. The script
            // then taps 2 and 11 and places the cross whose top is cell 2. Last it undoes that
            // placement with RevertBtn.
            string[] s = Play(Saved(500, Full()), GameOver + "click AgainBtn2\nshow HintBox2\nclick HintBox2/okBtn\nshow MainPanel\n"
                + "click grid_2\nclick grid_11\nshow GridRoot\nclick grid_20\nclick grid_29\nclick grid_1\nclick grid_3\nwait 2\nclick RevertBtn\nshow MainPanel\n");

            Assert.Contains("messageText \"观看广告送Bravo\"", s[3]);
            // The Bravo start paints exactly cells 21, 23, 30, 32, 48, 50, 57 and 59 red.
            Assert.Equal(8, Regex.Matches(s[4], @"grid_(21|23|30|32|48|50|57|59) \[Red a=1\]").Count);
            // The Bravo start gives two free undos, and each undo lowers the count by one.
            Assert.Contains("RevertTimesText \"2\"", s[4]);
            Assert.Contains("ScoreText_1 \"0\"", s[4]);
            Assert.Contains("NextCube [Blue_Yellow_Red a=1]", s[4]);
            // The new cube paints blue then yellow from its first tap, so Blue_Yellow_Red is now
            // the current cube.
            Assert.Contains("grid_2 [Blue_Select a=1]", s[5]);
            Assert.Contains("grid_11 [Yellow_Select a=1]", s[5]);
            Assert.Contains("grid_2 [normal a=1]", s[6]);
            Assert.Contains("RevertTimesText \"1\"", s[6]);
        }

        [Fact]
        public void SavedProgressContinuesOrStartsAnew()
        {
            string dir = Saved(500, Lines, combo: 1);
            // The first run places the clearing Net, and its progress is saved under the same
            // directory.
            Play(dir, Net + "wait 2\n");
            // The second run accepts the continue prompt in HintBox with okBtn and then places
            // NetBeside.
            string[] kept = Example.Run(dir, "click Loading\nwait 1\nshow HintBox\nclick okBtn\nshow MainPanel\n" + NetBeside + "wait 2\n").Split("> show");
            BravoMomentReplayData best;
            using (FileStream file = File.OpenRead(Path.Combine(dir, "LocalData.cfg")))
            {
                // LocalData.cfg holds one BinaryFormatter-serialised Dictionary<string, object>,
                // which is cast here to read the best move.
                best = (BravoMomentReplayData)((Dictionary<string, object>)new BinaryFormatter().Deserialize(file))["BravoMomentReplayData"];
            }
            // The third run taps cancelBtn on the prompt and so throws away the saved game.
            string[] anew = Example.Run(dir, "click Loading\nwait 1\nclick cancelBtn\nshow MainPanel\n").Split("> show");

            Assert.Contains("messageText \"继续上一局?\"", kept[1]);
            Assert.Contains("grid_20 [Blue a=1]", kept[2]);
            Assert.Contains("ScoreText_1 \"1300\"", kept[2]);
            Assert.Contains("CurStepText \"·2·\"", kept[2]);
            // The best move is still the first run's clearing, worth 800 in round 1, because
            // NetBeside in the second run scored nothing.
            Assert.Equal((800, 1), (best.maxScoreInOneOp, best.bravoRoundNum));
            Assert.Equal(81, Regex.Matches(anew[1], @"grid_\d+ \[normal a=1\]").Count);
            Assert.Contains("ScoreText_1 \"0\"", anew[1]);
            Assert.Contains("CurStepText \"·1·\"", anew[1]);
        }
    }
}

/*
 * Drives the game with text scripts that Example.Run plays against a fresh data directory, then
 * checks the menu, the leaderboard and renaming from what each show command printed. Place builds
 * the taps for up to three cube nets, Games chains whole games that are ended from the menu, and
 * Shows turns the output into one flattened screen per show. A test that needs stored data writes
 * it into the directory before the run. The rename test runs two scripts on the same directory to
 * see what survives a restart.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Assets.Scripts.SavaData;
using Xunit;

namespace Program.Tests
{
    public class MenuLeaderboardTests
    {
        /// <summary>
        /// Each string is one cube net's six cell indices in tap order. The second is the first
        /// moved four cells right and the third is the first moved 29 cells on, so the three nets
        /// never share a cell.
        /// </summary>
        private static readonly string[] Cubes = { "20 29 38 47 19 21", "24 33 42 51 23 25", "49 58 67 76 48 50" };

        /// <summary>
        /// Every script here starts from a directory whose local data already has HasFinishGuide
        /// set to true.
        /// </summary>
        private static string NewPlayer()
        {
            string dir = Example.NewDataDir();
            Example.WriteLocalData(dir, new Dictionary<string, object> { { "HasFinishGuide", true } });
            return dir;
        }

        /// <summary>
        /// Takes the first `cubes` nets and emits one click line per cell, with "wait 2" after each
        /// net. Place(2) gives twelve clicks and two waits; any count above three still gives three
        /// nets.
        /// </summary>
        private static string Place(int cubes)
        {
            return string.Concat(Cubes.Take(cubes).Select(c => string.Concat(c.Split(' ').Select(g => "click grid_" + g + "\n")) + "wait 2\n"));
        }

        // One game per count of cubes placed, each ended from the menu.
        private static string Games(params int[] cubes)
        {
            // string.Join puts "click AgainBtn" only between games, so the last game stays on the
            // game-over panel. Games(1, 2) loads, places one net, ends it from the menu, starts
            // again, places two nets and ends that game too.
            return "click Loading\nwait 1\n" + string.Join("click AgainBtn\nwait 1\n", cubes.Select(n => Place(n) + "click MenuBtn\nclick EndGameBtn\nwait 3\n"));
        }

        // What each `show` printed, its lines joined by single spaces.
        private static string[] Shows(string output)
        {
            // Skipping the first "> show" piece drops everything before the first show. Substring
            // from the first newline drops the show command's own line, and Split("\n> ")[0] cuts
            // the text at the next echoed command. The regex then folds each newline and its
            // indentation into one space, so "MenuPanel\n  CloseBtn" becomes "MenuPanel CloseBtn".
            return output.Split("> show").Skip(1).Select(s => Regex.Replace(s.Substring(s.IndexOf('\n')).Split("\n> ")[0].Trim(), @"\s*\n\s*", " ")).ToArray();
        }

        [Fact]
        public void MenuEndsAGameButNotAnEmptyBoardAndOpensFromTheGameOverPanel()
        {
            // The first game is ended with nothing placed and the second after one net. The menu
            // is then opened from the game-over panel and closed again.
            string[] shows = Shows(Example.Run(NewPlayer(), "click Loading\nwait 1\nclick MenuBtn\nshow MenuPanel\nclick EndGameBtn\nwait 3\nshow\n"
                + Place(1) + "click MenuBtn\nclick EndGameBtn\nwait 3\nshow\nclick GameOverPanel/MenuBtn\nshow MenuPanel\nclick CloseBtn\nshow\n"));

            // In a running game the menu offers EndGameBtn; the menu opened from the game-over
            // panel (shows[3]) does not.
            Assert.Equal("MenuPanel CloseBtn LeaderboardBtn EndGameBtn", shows[0]);
            Assert.Contains("MainPanel", shows[1]);
            Assert.DoesNotContain("GameOverPanel", shows[1]);
            Assert.Contains("GameOverPanel", shows[2]);
            // One net with no cleared line scores 60, which fits ten points for each of its six
            // painted cells.
            Assert.Contains("ScoreText_1 \"60\"", shows[2]);
            Assert.DoesNotContain("MenuPanel", shows[2]);
            Assert.Equal("MenuPanel CloseBtn LeaderboardBtn", shows[3]);
            Assert.DoesNotContain("MenuPanel", shows[4]);
            Assert.Contains("GameOverPanel", shows[4]);
        }

        [Fact]
        public void LeaderboardListsTheGamesByRankWithMedalsThenNumbers()
        {
            // The four games score 60, 120, 180 and 60, and their entries are named player1 to
            // player4 in the order they were played.
            string[] shows = Shows(Example.Run(NewPlayer(), Games(1, 2, 3, 1)
                + "click GameOverPanel/MenuBtn\nclick LeaderboardBtn\nshow LeaderboardPanel\nclick Close_btn\nshow\n"));

            // The rows are sorted by score, and the earlier 60 ranks above the later one. The top
            // three rows carry medal sprites, and the fourth shows only its rank in top_text.
            Assert.Equal("LeaderboardPanel Close_btn EntryPanel"
                + " Player_Entry D [1_2 a=1] PlayName_Text \"player3\" cnt_text \"180\" RenamedBtn [none a=1]"
                + " Player_Entry D [2_3 a=1] PlayName_Text \"player2\" cnt_text \"120\" RenamedBtn [none a=1]"
                + " Player_Entry D [3_4 a=1] PlayName_Text \"player1\" cnt_text \"60\" RenamedBtn [none a=1]"
                + " Player_Entry D [none a=1] top_text \"4\" PlayName_Text \"player4\" cnt_text \"60\" RenamedBtn [none a=1]", shows[0]);
            // Close_btn returns to the menu, which here was opened from the game-over panel.
            Assert.DoesNotContain("LeaderboardPanel", shows[1]);
            Assert.Contains("MenuPanel", shows[1]);
        }

        [Fact]
        public void TenEntriesMakeTheListTallerAndMoveItDownByHalfTheGrowth()
        {
            string dir = NewPlayer();
            using (FileStream file = File.Create(Path.Combine(dir, "LeaderboardData.fun")))
            {
                // The leaderboard file is written directly with ten entries scoring 1000 down to
                // 100, giving each entry i as both its number and its name suffix.
                new BinaryFormatter().Serialize(file, Enumerable.Range(1, 10).Select(i => new PlayerEntryData("player" + i, true, i, 1100 - 100 * i)).ToList());
            }
            // The list grows by 1050 − 911.685 = 138.315, and half of that, 69.1575, is printed as
            // a y position of -69.157.
            string[] shows = Shows(Example.Run(dir, "click Loading\nwait 1\nclick MenuBtn\nclick LeaderboardBtn\nshow EntryPanel\n"));

            // 10 rows of 105 grow the list from 911.685 to 1050
            Assert.StartsWith("EntryPanel pos=(0,-69.157) Player_Entry", shows[0]);
        }

        [Fact]
        public void RenameIsKeptAfterARestartAndAnEmptyNameIsASpace()
        {
            string dir = NewPlayer();
            // The first run plays games worth 60 and 120 and opens the rename panel. It types
            // Alice and taps closeBtn, then opens the panel again, types Bob and taps breakBtn.
            string[] first = Shows(Example.Run(dir, Games(1, 2) + "click GameOverPanel/MenuBtn\nclick LeaderboardBtn\nclick RenamedBtn\nshow ReNamePanel\n"
                + "type InputField Alice\nclick closeBtn\nclick RenamedBtn\ntype InputField Bob\nclick breakBtn\nshow\n"));
            // The second run starts a new process on the same directory and reads the stored
            // names. It then types an empty name into the rename panel.
            string[] again = Shows(Example.Run(dir, "click Loading\nwait 1\nclick MenuBtn\nclick LeaderboardBtn\nshow LeaderboardPanel\n"
                + "click RenamedBtn\ntype InputField \nclick closeBtn\nshow EntryPanel\n"));

            // The rename panel shows the entry's medal, its score of 120 and its current name.
            Assert.Equal("ReNamePanel d [1_2 a=1] cnt_text \"120\" InputField NameText \"player2\" closeBtn breakBtn", first[0]);
            string rows = "EntryPanel Player_Entry D [1_2 a=1] PlayName_Text \"Alice\" cnt_text \"120\""
                + " Player_Entry D [2_3 a=1] PlayName_Text \"player1\" cnt_text \"60\"";
            // Alice, confirmed with closeBtn, is kept; Bob, typed before breakBtn, never appears.
            Assert.Contains(rows + " RenamedBtn [none a=1]", first[1]);
            Assert.DoesNotContain("ReNamePanel", first[1]);
            Assert.Equal("LeaderboardPanel Close_btn " + rows + " RenamedBtn [none a=1]", again[0]);
            // The empty input is stored and shown as a single space.
            Assert.Equal(rows.Replace("player1", " "), again[1]);
        }
    }
}

/*
 * Starts the program on a fresh data directory and checks that a new user sees an 81-cell empty
 * board, zero scores, steps ·1· and ·2·, the same cube for current and next, and the first
 * tutorial step in GuidePanel.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewUserStartsOnTheMainPanelWithTheTutorialOverIt()
        {
            string screen = Example.After(Example.Run(Example.NewDataDir(), "click Loading\nwait 1\nshow\n"), "show");

            Assert.Equal(81, Regex.Matches(screen, @"grid_\d+ \[normal a=1\]").Count);
            Assert.Contains("HistoryHighScoreText \"0\"", screen);
            Assert.Contains("ScoreText_1 \"0\"", screen);
            Assert.Contains("CurStepText \"·1·\"", screen);
            Assert.Contains("NextStepText \"·2·\"", screen);
            Assert.Contains("CurCube [Blue_Yellow_Red a=1]", screen);
            Assert.Contains("NextCube [Blue_Yellow_Red a=1]", screen);
            Assert.Matches(@"GuidePanel\n\s+FirstStep\n\s+step_1\n", screen);
        }
    }
}

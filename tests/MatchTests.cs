/*
 * Plays matches through the Play helpers and checks what a player sees and keeps: pausing and
 * resuming with Escape, free-play records saved at game over and listed longest first, HUD labels,
 * the campaign kill share, and the pixel effect with the camera copy. Screen text is read from the
 * string each Do call returns.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using TowerDefense;
using TowerDefense.Controllers;
using TowerDefense.Pixel;
using TowerDefense.Towers;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class MatchTests
    {
        [Fact]
        public void EscapePausesTheGameSpeedParticlesAndSoundsAndResumes()
        {
            Match(42, 0);
            TowerBase tower = Build(4);
            Do("frames 30");
            string time = Text("TimeText");
            string screen = Do("key Escape", "frames 60");
            // Pausing sets the shared game speed to 0; the tower's particles and sound must
            // follow, and the clock text must stay as it was through the 60 frames.
            Assert.Equal(0, GameController.GameSpeed);
            Assert.True(GameController.IsPaused());
            Assert.Contains("cursor: shown", screen);
            Assert.Contains(time, screen);
            Assert.Equal(0, Get<ParticleSystem[]>(tower, "_ps")[0].main.simulationSpeed);
            Assert.Equal(0, tower.GetComponent<AudioSource>().pitch);
            Assert.True(Get<GameObject>(Find<GameController>(), "_pauseMenu").activeSelf);
            Vector3 view = Camera.main.transform.forward;
            Do("mouse 20 0");
            // Moving the mouse while paused must not turn the camera.
            Assert.Equal(view, Camera.main.transform.forward);

            screen = Do("key Escape", "frames 60");
            Assert.Equal(1, GameController.GameSpeed);
            Assert.Contains("cursor: hidden", screen);
            // After resuming, the clock moves on, so the earlier time text is gone.
            Assert.DoesNotContain(time, screen);
            Assert.False(Get<GameObject>(Find<GameController>(), "_pauseMenu").activeSelf);
            Assert.Equal(1, Get<ParticleSystem[]>(tower, "_ps")[0].main.simulationSpeed);
        }

        [Fact]
        public void FreePlayGameOverSavesTheRunAmongTheRecordsLongestFirst()
        {
            Boot(5, "Records=7,100.5;42,10,1");
            string screen = Do("type 42", "press SplashController.StartGame 3", "frames 2", "frames 2400");
            Assert.Contains("cursor: shown", screen);
            string[] records = PlayerPrefs.GetString("Records").Split(';');
            // The saved 7,100.5 entry has no third field and comes back as 7,100.5,0, shown as
            // EASY, so a missing difficulty reads as 0.
            Assert.Equal("7,100.5,0", records[0]);
            // The new run of 2400 frames, 80 seconds at 30 frames per second, sorts between the
            // 100.5 and 10 entries, with seed 42 and difficulty 3.
            Assert.StartsWith("42,", records[1]);
            Assert.EndsWith(",3", records[1]);
            Assert.Equal("42,10,1", records[2]);
            Assert.Contains("Records=" + string.Join(";", records), File.ReadAllText(Prefs));
            // The game-over list shows only the records of the current seed 42; LoadOverall adds
            // the seed 7 one.
            Assert.Equal(new[] { "42 : VERY HARD", "42 : MEDIUM" }, Rows(screen));

            Assert.Equal(new[] { "7 : EASY", "42 : VERY HARD", "42 : MEDIUM" }, Rows(Do("press GameOverController.LoadOverall")));
            Assert.Equal(2, Rows(Do("press GameOverController.LoadCurrentSeed")).Length);

            screen = Do("press GameOverController.PlayAgain", "frames 2");
            Assert.Contains("MapText: MAP 42 : VERY HARD", screen);
            Assert.Contains("TimeText: TIME 00:00:00", screen);
            // A decimal comma in the player's culture changes neither the saved times nor their reading.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Find<GameController>().GameOver();
            }
            finally
            {
                // Restored in finally so that a failing GameOver cannot leave the German culture
                // set for later tests.
                CultureInfo.CurrentCulture = culture;
            }
            records = PlayerPrefs.GetString("Records").Split(';');
            Assert.Equal("7,100.5,0", records[0]);
            // Each record must still split into exactly three fields, which a time written as
            // 100,5 would break.
            Assert.All(records, r => Assert.Equal(3, r.Split(',').Length));
            Assert.Contains("scene: Splash", Do("press GameOverController.BackToMenu", "frames 1"));
        }

        /// <summary>
        /// Removes the 11-character RecordMap: prefix.
        /// </summary>
        private static string[] Rows(string screen) =>
            screen.Split('\n').Where(l => l.StartsWith("RecordMap: ")).Select(l => l.Substring(11)).ToArray();

        [Fact]
        public void HudShowsTimeCreditsMapAndFramesPerSecond()
        {
            Match(42, 2);
            string screen = Do("frames 900");
            Assert.Contains("TimeText: TIME 00:00:30", screen);
            Assert.Contains("FPS: 30", screen);
            Assert.Contains("MapText: MAP 42 : HARD", screen);
            // 3725.4 seconds is 1 h 2 min 5.4 s, and the fraction is dropped.
            Assert.Equal("01:02:05", GameController.FormatTime(3725.4f));
        }

        [Fact]
        public void CampaignLabelShowsTheShareOfEnemiesKilled()
        {
            WithEnemyTotal(8, () =>
            {
                Boot();
                Do("press SplashController.SetCampaign true", "press SplashController.StartGame 1", "frames 2");
                All<TowerDefense.Hud.LevelBase>().First().LoadLevel();
                Do("frames 2");
                Find<GameController>().EnemyDied(true);
                Find<GameController>().EnemyDied(false);
                // One EnemyDied call with true and one with false, against a total of 8, give 25%,
                // so both calls count: 2 of 8.
                Assert.EndsWith(": MEDIUM : 25%", Text("MapText"));
            });
        }

        [Fact]
        public void PixelEffectGetsTheScreenRatioAndTheCopyFollowsTheCamera()
        {
            Match(42, 1);
            Do("mouse 30 -10");
            Material material = Get<Material>(Find<PixelEffect>(), "_material");
            // The expected ratio is 1920/1080, about 1.7778, checked to four decimal places.
            Assert.Equal(1920f / 1080, material.GetFloat("_Ratio"), 4);
            Transform copy = Find<CopyCat>().transform;
            Assert.Equal(Camera.main.transform.position, copy.position);
            Assert.Equal(Camera.main.transform.forward, copy.forward);
        }
    }
}

/*
 * Drives the campaign screens through the Play helpers' scripted commands and checks the stage
 * select and the stars it shows and saves. StageSelect boots with the given saved preferences,
 * turns campaign mode on and starts at a difficulty, so each test that uses it begins on the stage
 * select. Level and Stars then read a plot's level number and its row of lit stars from the scene
 * objects.
 */
using System;
using System.Linq;
using TowerDefense;
using TowerDefense.Controllers;
using TowerDefense.Hud;
using TowerDefense.StageSelect;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class CampaignTests
    {
        private static void StageSelect(int difficulty, params string[] prefs)
        {
            Boot(5, prefs);
            Do("press SplashController.SetCampaign true", "press SplashController.StartGame " + difficulty, "frames 2");
        }

        /// <summary>
        /// Drops the first six characters of the grandchild's name and parses the rest, so a name
        /// like Level_12 gives 12.
        /// </summary>
        private static int Level(LevelBase plot) => int.Parse(plot.transform.GetChild(0).GetChild(0).name.Substring(6));

        private static string Stars(int level)
        {
            LevelStars stars = All<LevelStars>().Single(s => s.name == "Level_" + level);
            // One character per star: * when its renderer's shared material is named onMaterial, .
            // otherwise, so two lit stars of three read **.
            return string.Concat(Get<GameObject[]>(stars, "_stars").Select(s => s.GetComponent<Renderer>().sharedMaterial.name == "onMaterial" ? "*" : "."));
        }

        [Fact]
        public void StageSelectShowsTwentyLevelsWithTheirStarsAndPlaysThePointedOne()
        {
            StageSelect(0, "Level_4_0=2", "Level_4_1=3");
            LevelBase[] plots = All<LevelBase>();
            Assert.Equal(20, plots.Length);
            Assert.Equal(Enumerable.Range(0, 20), plots.Select(Level).OrderBy(l => l));
            // At difficulty 0 the Level_4_0 entry gives level 4 two lit stars, while the Level_4_1
            // entry has no visible effect on this screen.
            Assert.Equal("**.", Stars(4));
            Assert.Equal("...", Stars(5));
            Assert.Contains("cursor: hidden", Do());

            LevelBase plot = plots.OrderBy(p => p.transform.GetChild(0).position.magnitude).First();
            Vector3 at = plot.GetComponent<Collider>().bounds.center;
            Do(FormattableString.Invariant($"mouse {at.x * 2} {(at.z + 1) * 2}"), "frames 60");
            LevelBase selected = Get<LevelBase>(Find<StageSelectController>(), "_selected");
            Assert.NotNull(selected);
            int level = Level(selected);
            string screen = Do("button Fire1", "frames 2");
            Assert.Contains("scene: Game", screen);
            // Plot levels run from 0 to 19 but the map label counts from one, so the plot for
            // level 3 shows LEVEL 4.
            Assert.Contains($"MapText: LEVEL {level + 1} : EASY : 0%", screen);
        }

        [Fact]
        public void SameIslandEveryTimeAndEscapeGoesBack()
        {
            StageSelect(1);
            string island = string.Join(";", All<LevelBase>().Select(p => p.transform.GetChild(0).position));
            Do("key R", "frames 1");
            Assert.Equal(island, string.Join(";", All<LevelBase>().Select(p => p.transform.GetChild(0).position)));
            StageSelect(2);
            Assert.Equal(island, string.Join(";", All<LevelBase>().Select(p => p.transform.GetChild(0).position)));
            Assert.Contains("scene: Splash", Do("key Escape", "frames 1"));
        }

        [Fact]
        public void LevelEndSavesStarsByBaseLifeAndLeadsBackToTheStageSelect()
        {
            WithEnemyTotal(1, () =>
            {
                StageSelect(0);
                LevelBase plot = All<LevelBase>().First();
                int level = Level(plot);
                plot.LoadLevel();
                Do("frames 2", "frames 2400");
                Assert.True(Find<CampaignOverController>() != null);
                Assert.Equal(2, StarsController.GetStars(level));
                string screen = Do("press CampaignOverController.BackToStageSelect", "frames 2");
                Assert.Contains("scene: StageSelect", screen);
                Assert.Equal("**.", Stars(level));
            });
        }

        [Theory]
        [InlineData(0, 3)]
        [InlineData(570, 2)]
        [InlineData(580, 1)]
        [InlineData(2850, 1)]
        [InlineData(2860, 0)]
        public void StarsFollowTheBaseLifeLeft(float damage, int stars)
        {
            StageSelect(0);
            All<LevelBase>().Single(p => Level(p) == 6).LoadLevel();
            Do("frames 2");
            Find<BaseController>().Damage(damage);
            // If the damage alone did not end the level, GameOver is called so the stars are
            // settled either way; the cases place the star boundaries between 570 and 580 damage
            // and between 2850 and 2860.
            if (Find<CampaignOverController>() == null) Find<GameController>().GameOver();
            Assert.Equal(stars, StarsController.GetStars(6));
            Assert.Contains("LEVEL 7 : EASY", Text("MapText"));
        }
    }
}

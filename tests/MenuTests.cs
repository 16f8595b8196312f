/*
 * Drives the splash menu through Play's typed host commands and checks what each choice leaves
 * behind: the scene that loads, the map text, which menu objects survive, the stored difficulty,
 * post-processing effects per quality level, the quit request and when VeryHard unlocks. Each test
 * calls Boot first, starting from freshly written preferences.
 */
using System.IO;
using System.Linq;
using TowerDefense.Audio;
using TowerDefense.Controllers;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void FreePlayCarriesMapAndDifficultyIntoTheGame()
        {
            Boot();
            Assert.NotNull(Find<MenuTrack>());
            // Difficulty 1 shows as MEDIUM, and two frames let the scene switch finish before the
            // screen is read.
            string screen = Do("type 42", "press SplashController.StartGame 1", "frames 2");
            Assert.Contains("scene: Game", screen);
            Assert.Contains("MapText: MAP 42 : MEDIUM", screen);
            // After free play loads, neither GameInfo nor the menu music object remains.
            Assert.Null(Find<GameInfo>());
            Assert.Null(Find<MenuTrack>());
        }

        [Fact]
        public void TextThatIsNoNumberPlaysMapZero()
        {
            Boot();
            // Text that is no number falls back to map 0; difficulty 0 reads EASY.
            Assert.Contains("MapText: MAP 0 : EASY", Do("type abc", "press SplashController.StartGame 0", "frames 2"));
        }

        [Fact]
        public void CampaignGoesToTheStageSelectWithTheMusicStillOn()
        {
            Boot();
            // Campaign goes to StageSelect instead, keeping MenuTrack and a campaign-flagged
            // GameInfo, with difficulty 2 stored.
            string screen = Do("press SplashController.SetCampaign true", "press SplashController.StartGame 2", "frames 2");
            Assert.Contains("scene: StageSelect", screen);
            Assert.NotNull(Find<MenuTrack>());
            Assert.True(Find<GameInfo>().IsCampaign());
            Assert.Equal(2, StarsController.GetDifficulty());
        }

        [Fact]
        public void RandomizedMapIsANumberBelowTheCampaignSeeds()
        {
            Boot();
            Do("press SplashController.RandomizeMap");
            Assert.InRange(int.Parse(Text("MapNumber")), 0, 999999998);
        }

        [Theory]
        [InlineData(1, false, false, false)]
        [InlineData(2, true, false, false)]
        [InlineData(3, true, true, false)]
        [InlineData(4, true, true, true)]
        public void EffectsFollowTheQualityLevel(int quality, bool depthOfField, bool ambientOcclusion, bool motionBlur)
        {
            // Effects add up with quality: 2 turns on depth of field, 3 adds ambient occlusion, 4
            // adds motion blur; focus distance stays 2.5 throughout.
            Boot(quality);
            PostProcessProfile profile = Get<PostProcessProfile>(Find<SplashController>(), "_postProfile");
            Assert.Equal(depthOfField, profile.GetSetting<DepthOfField>().active);
            Assert.Equal(ambientOcclusion, profile.GetSetting<AmbientOcclusion>().active);
            Assert.Equal(motionBlur, profile.GetSetting<MotionBlur>().active);
            Assert.Equal(2.5f, profile.GetSetting<DepthOfField>().focusDistance.value);
        }

        [Fact]
        public void QuitEndsTheProgram()
        {
            Boot();
            Do("press QuitButton.Quit");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void HardestDifficultyUnlocksOnlyWithThreeStarsOnEveryLevelAtDifficultyTwo()
        {
            // Lines Level_0_2=3 to Level_19_2=3 give three stars on all twenty levels at
            // difficulty 2, which leaves VeryHard interactable.
            string[] stars = Enumerable.Range(0, 20).Select(i => $"Level_{i}_2=3").ToArray();
            Boot(5, stars);
            Assert.DoesNotContain("not interactable: VeryHard", Do());
            // Dropping level 19 alone to two stars locks VeryHard again; a three-star entry at
            // difficulty 3 does not make up for it, and the difficulty set to 1 stays 1.
            stars[19] = "Level_19_2=2";
            StarsController.SetDifficulty(1);
            Boot(5, stars.Append("Level_19_3=3").ToArray());
            Assert.Contains("not interactable: VeryHard", Do());
            Assert.Equal(1, StarsController.GetDifficulty());
        }
    }
}

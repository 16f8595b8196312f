/*
 * Builds matches with Play.Match, whose arguments are a seed and a difficulty, and checks what
 * generation and play produce. The checks cover repeatable layouts per seed, paths from emitters
 * to the base, tower slots, ground heights, rebuilding on R, enemy movement and scaling, the
 * campaign's enemy cap and a curved track's endpoints.
 */
using System.Linq;
using TowerDefense;
using TowerDefense.Controllers;
using TowerDefense.Enemies;
using TowerDefense.Map;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class MapTests
    {
        /// <summary>
        /// Fingerprint of the map: the position of the prop child of every mesh collider, compared
        /// between builds.
        /// </summary>
        private static string Layout() => string.Join(";", All<MeshCollider>().Select(c => c.transform.Find("prop").position));

        [Fact]
        public void SeedGivesTheSameMapOfPathsEmittersBaseAndSlots()
        {
            Match(42, 1);
            string layout = Layout();
            EnemyEmitter[] emitters = All<EnemyEmitter>();
            Assert.InRange(emitters.Length, 1, 5);
            Vector3 home = Find<BaseController>().transform.position;
            foreach (EnemyEmitter emitter in emitters)
            {
                Transform track = emitter.transform;
                // Each track's first point sits on its emitter, and its last point lies within
                // 0.01 of the base.
                Assert.Equal(track.position, track.GetChild(0).position);
                Assert.True(Vector3.Distance(home, track.GetChild(track.childCount - 1).position) < 0.01f);
                Assert.True(track.position.magnitude > 12);
            }
            Assert.True(home.magnitude < 3);
            MeshCollider[] slots = All<MeshCollider>();
            Assert.NotEmpty(slots);
            // Every mesh collider is taken as a slot here, and each must be a convex trigger on
            // layer 8.
            Assert.All(slots, s => Assert.True(s.isTrigger && s.convex && s.gameObject.layer == 8));

            Match(42, 1);
            Assert.Equal(layout, Layout());
            Match(43, 1);
            // Rebuilding seed 42 reproduces the fingerprint exactly, while seed 43 changes it.
            Assert.NotEqual(layout, Layout());
        }

        [Fact]
        public void GroundHasThreeHeightsAndTheOuterCellsAreCombined()
        {
            Match(7, 0);
            float[] slotTops = All<MeshCollider>().Select(c => c.bounds.max.y).ToArray();
            Assert.All(slotTops, y => Assert.InRange(y, 0.1f, 0.6f));
            // Five combined meshes are expected; the first two must top out in separate bands, 1.3
            // to 2 and 0.8 to 1.3, both above the slot tops of 0.1 to 0.6.
            MeshFilter[] combined = All<MeshFilter>().Where(f => f.name == "Combined Extremes").ToArray();
            Assert.Equal(5, combined.Length);
            float[] tops = combined.Select(f => f.sharedMesh.vertices.Max(v => v.y)).ToArray();
            Assert.InRange(tops[0], 1.3f, 2f);
            Assert.InRange(tops[1], 0.8f, 1.3f);
        }

        [Fact]
        public void RPicksANewSeedAndRebuilds()
        {
            Match(42, 1);
            string layout = Layout();
            string screen = Do("key R", "frames 1");
            // The label losing MAP 42 shows that the seed changed, and a single GroundHolder shows
            // that the old ground was replaced rather than kept beside the new one.
            Assert.DoesNotContain("MAP 42 :", screen);
            Assert.NotEqual(layout, Layout());
            Assert.Single(All<Transform>(), t => t.name == "GroundHolder");
        }

        [Fact]
        public void EnemiesWalkToTheBaseAndDamageIt()
        {
            GameController game = Match(42, 3);
            Do("frames 300");
            EnemyBehaviour[] enemies = All<EnemyBehaviour>();
            Assert.NotEmpty(enemies);
            Vector3 home = Find<BaseController>().transform.position;
            float before = enemies.Min(e => Vector3.Distance(e.transform.position, home));
            Do("frames 30");
            Assert.True(enemies.Min(e => Vector3.Distance(e.transform.position, home)) < before);
            // The base is still at full life 1 thirty frames after the nearest enemy was measured;
            // 1500 frames later it must have dropped.
            Assert.Equal(1, Find<BaseController>().GetLife());
            Do("frames 1500");
            Assert.True(Find<BaseController>().GetLife() < 1);
        }

        [Fact]
        public void EnemiesComeFasterAndTougherWithTimeAndDifficulty()
        {
            GameController game = Match(42, 0);
            float easy = game.GetEmitterFrequency();
            // Easy starts at frequency 8 and enemy life 0.5; after 3000 frames, 100 seconds at the
            // 30 frames per second the HUD test shows, the frequency value has dropped and the
            // life has risen.
            Assert.Equal(8, easy, 2);
            Assert.Equal(0.5f, game.GetEnemyLife(), 3);
            Do("frames 3000");
            Assert.True(game.GetEmitterFrequency() < easy);
            Assert.True(game.GetEnemyLife() > 0.5f);
            float slow = game.GetEnemySpeed();
            GameController hard = Match(42, 3);
            Do("frames 3000");
            Assert.True(hard.GetEnemySpeed() > slow);
            Assert.Equal(1f, hard.GetBaseDamageMultiplier());
        }

        [Fact]
        public void CampaignStopsEmittingAtItsEnemyTotal()
        {
            WithEnemyTotal(3, () =>
            {
                Boot();
                Do("press SplashController.SetCampaign true", "press SplashController.StartGame 3", "frames 2");
                Find<GameInfo>().SetSeed(1000000005);
                Find<GameInfo>().LoadMapNow();
                Do("frames 2", "frames 600");
                // Three enemies after 600 frames and still three after 600 more: emission stops at
                // the total of three.
                Assert.Equal(3, All<EnemyBehaviour>().Length);
                Do("frames 600");
                Assert.Equal(3, All<EnemyBehaviour>().Length);
            });
        }

        [Theory]
        [InlineData(CurveTrackGenerator.CurveType.SMOOTH)]
        [InlineData(CurveTrackGenerator.CurveType.BEZIER_CONTINUOUS)]
        public void ATrackOfThreePointsEndsAtItsLastPoint(CurveTrackGenerator.CurveType type)
        {
            Boot();
            CurveTrackGenerator track = new GameObject("Track").AddComponent<CurveTrackGenerator>();
            track.SetCurveType(type);
            foreach (Vector3 point in new[] { Vector3.zero, new Vector3(6, 0, 0), new Vector3(6, 0, 6) })
            {
                Transform child = new GameObject("Point").transform;
                child.parent = track.transform;
                child.position = point;
            }
            Vector3[] path = track.GetPath(10);
            Assert.Equal(Vector3.zero, path[0]);
            // Both curve types must pass exactly through the first and last control points.
            Assert.Equal(new Vector3(6, 0, 6), path[path.Length - 1]);
        }
    }
}

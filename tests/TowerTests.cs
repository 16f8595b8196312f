/*
 * Plays free-play matches on map 42 through Play's aiming, menu-picking and building helpers,
 * checking towers end to end: buying through the radial menu, greyed entries, fighting and
 * levelling, the mortar's single explosion, target rules and upgrade and sell prices. Credits come
 * from the screen's CreditsText line and private fields through Play.Get.
 */
using System.Linq;
using TowerDefense;
using TowerDefense.Controllers;
using TowerDefense.Enemies;
using TowerDefense.Menus;
using TowerDefense.Towers;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class TowerTests
    {
        /// <summary>
        /// Unlike Build, takes the closest slot without a raycast check of the aim.
        /// </summary>
        private static Transform NearestFreeSlot()
        {
            Vector3 home = Find<BaseController>().transform.position;
            return FreeSlots().OrderBy(s => Vector3.Distance(s.position, home)).First();
        }

        [Fact]
        public void AimingAtASlotOpensTheMenuAndBuysTheTowerWhereThePropWas()
        {
            Match(42, 3);
            Transform slot = NearestFreeSlot();
            Vector3 prop = slot.Find("prop").position;
            Aim(slot);
            // Fire1 on the aimed slot opens the menu on the ground shape with the tesla tower
            // selected.
            string screen = Do("button Fire1");
            Assert.Contains("centre: GroundShape", screen);
            Assert.Contains("TowerName: TESLA TOWER", screen);
            Assert.True(Find<TowerMenu>() != null);
            screen = Pick(3);
            Assert.Contains("TowerName: CANNON TOWER", screen);
            Assert.Contains("TowerType: AIR GROUND COST 80", screen);
            Assert.Contains("TowerType: GROUND COST 120", Pick(5));
            Do("button Fire1", "frames 1");
            // The mortar costs 120 here, and 500 minus 120 gives 380; the same match drops to 100
            // after Spend(400) below.
            Assert.Equal(380, Credits);
            Assert.Null(Find<TowerMenu>());
            MortarTower tower = Find<MortarTower>();
            // The tower sits two levels under the slot, within 0.01 units of where the prop stood,
            // and the prop is gone.
            Assert.Equal(slot, tower.transform.parent.parent);
            Assert.True(Vector3.Distance(prop, tower.transform.position) < 0.01f);
            Assert.Null(slot.Find("prop"));
        }

        [Fact]
        public void MenuGreysTheTowersTheCreditsCannotPayAndBuysNone()
        {
            GameController game = Match(42, 3);
            // Spend(400) leaves 100 credits, so four of the six towers carry the CantBuy material.
            game.Spend(400);
            string[] greyed = Get<GameObject[]>(Get<TowerMenu>(Find<CameraController>(), "_towerMenu"), "_towers")
                .Where(t => t.GetComponent<Renderer>().sharedMaterial?.name == "CantBuy").Select(t => t.name).ToArray();
            Assert.Equal(new[] { "AntiAir", "Mortar", "Tesla", "Laser" }, greyed);
            Transform slot = NearestFreeSlot();
            Aim(slot);
            Do("button Fire1");
            Assert.Contains("TowerName: MORTAR TOWER", Do("frames 4", "mouse 0 5"));
            // Fire1 on the greyed mortar buys nothing: credits stay 100, the prop stays, no tower
            // exists; reopening and pressing Fire2 closes the menu without spending.
            Do("button Fire1", "frames 1");
            Assert.Equal(100, Credits);
            Assert.NotNull(slot.Find("prop"));
            Assert.Null(Find<TowerBase>());
            Aim(slot);
            Do("button Fire1", "button Fire2", "frames 1");
            Assert.Null(Find<TowerMenu>());
            Assert.Equal(100, Credits);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        public void EachTowerFightsByItsOwnRuleAndLevelsUp(int index)
        {
            Match(42, 0);
            TowerBase tower = Build(index);
            int credits = Credits;
            // Over 2400 frames each tower reaches level 1, and all but the freeze tower raise the
            // credits.
            Do("frames 2400");
            Assert.Equal(1, tower.GetLevel());
            // The freeze tower only slows; its levels come from time spent freezing.
            Assert.True(index == 2 ? Credits == credits : Credits > credits);
        }

        [Fact]
        public void AMortarBombLandingOnSeveralEnemiesExplodesOnce()
        {
            Match(42, 0);
            // Only the three planted enemies can be hit once emitters stop and existing walkers
            // are destroyed.
            foreach (EnemyEmitter emitter in All<EnemyEmitter>()) emitter.enabled = false;
            foreach (EnemyBehaviour walker in All<EnemyBehaviour>()) Object.Destroy(walker.gameObject);
            TowerBase tower = Build(5);
            GameObject prefab = Get<GameObject[]>(Find<TowerDefense.Map.MapGenerator>(), "_enemies")[0];
            for (int i = 0; i < 3; i++)
            {
                // All three stand on one point 4 units along x from the tower, disabled so they
                // stay put, at ground height 0 where the mortar attacks.
                EnemyBehaviour enemy = Object.Instantiate(prefab, tower.transform.position + new Vector3(4, 0, 0), Quaternion.identity).GetComponent<EnemyBehaviour>();
                enemy.enabled = false;
                enemy.SetHeight(0);
            }
            int Explosions() => All<Transform>().Count(t => t.name.StartsWith("Prefabs/Explosion"));
            // Up to 300 single frames run until an explosion shows; three enemies under one bomb
            // must still give exactly one.
            for (int i = 0; i < 300 && Explosions() == 0; i++) Do("frames 1");
            Assert.Equal(1, Explosions());
        }

        [Fact]
        public void EachTowerTakesItsRangeAndAttacksByItsAirGroundAndImmunityRule()
        {
            Match(42, 3);
            GameObject[] prefabs = Get<GameObject[]>(Find<CameraController>(), "_towers");
            TowerBase[] towers = prefabs.Select(p => Object.Instantiate(p).GetComponent<TowerBase>()).ToArray();
            EnemyBehaviour enemy = Object.Instantiate(Get<GameObject[]>(Find<TowerDefense.Map.MapGenerator>(), "_enemies")[0]).GetComponent<EnemyBehaviour>();
            enemy.enabled = false;
            Do("frames 1");
            Assert.Equal(new[] { Constants.Ranges.Tesla, Constants.Ranges.Laser, Constants.Ranges.Freeze, Constants.Ranges.Cannon, Constants.Ranges.AntiAir, Constants.Ranges.Mortar },
                towers.Select(t => t.GetRange()));
            // One character per tower in prefab order, x where CanAttack accepts the enemy at that
            // height and immunity.
            string Attackers(float height, int immunity)
            {
                enemy.SetHeight(height);
                enemy.SetImmunity(immunity);
                return string.Concat(towers.Select(t => t.CanAttack(enemy) ? "x" : "."));
            }
            // Tesla, laser, freeze, cannon, anti-air, mortar.
            Assert.Equal("xxxx.x", Attackers(0, 0));
            // Height 2 is out of the mortar's reach only, while height 1 matches no tower.
            Assert.Equal("xxxxx.", Attackers(2, 0));
            Assert.Equal("......", Attackers(1, 0));
            // Immunity 1 in the air also drops the laser; immunity 2 on the ground drops the
            // tesla.
            Assert.Equal("x.xxx.", Attackers(2, 1));
            Assert.Equal(".xxx.x", Attackers(0, 2));
        }

        [Fact]
        public void UpgradeCostsMoreEachLevelAndSellRefundsHalfOfAllPaid()
        {
            Match(42, 1);
            TowerBase tower = Build(3);
            Transform slot = tower.transform.parent.parent;
            Assert.Equal(460, Credits);
            Aim(slot);
            string screen = Do("button Fire1");
            // The upgrade costs 15 and then 30; sell offers 20, then 27: half of 40 is 20, and
            // half of 40 + 15 = 55 is 27.5, shown as 27.
            Assert.Contains("UpgradeText: UPGRADE TOWER FOR 15 CREDITS", screen);
            Assert.Contains("SellText: SELL TOWER FOR 20 CREDITS", screen);
            Do("mouse -6 0", "button Fire1", "frames 1");
            Assert.Equal(1, tower.GetLevel());
            // A push of -6 picks upgrade: 460 - 15 = 445.
            Assert.Equal(445, Credits);
            Aim(slot);
            screen = Do("button Fire1");
            Assert.Contains("UpgradeText: UPGRADE TOWER FOR 30 CREDITS", screen);
            Assert.Contains("SellText: SELL TOWER FOR 27 CREDITS", screen);
            Do("mouse 12 0", "button Fire1", "frames 1");
            // A push of +12 picks sell: 445 + 27 = 472; the prop returns and the TowerHolder child
            // is removed.
            Assert.Equal(472, Credits);
            // Unity's == treats a destroyed object as null.
            Assert.True(tower == null);
            Assert.NotNull(slot.Find("prop"));
            Assert.DoesNotContain(slot.Cast<Transform>(), t => t.name == "TowerHolder");
        }

        [Theory]
        [InlineData(0, 3, "UPGRADE TOWER FOR 73 CREDITS", "SELL TOWER FOR 57 CREDITS")]
        [InlineData(2, 2, "UPGRADE TOWER FOR 90 CREDITS", "SELL TOWER FOR 78 CREDITS")]
        [InlineData(3, 6, "NO UPGRADES AVAILABLE", "SELL TOWER FOR 675 CREDITS")]
        public void UpgradeAndSellPricesFollowLevelAndDifficulty(int difficulty, int level, string upgrade, string sell)
        {
            Match(42, difficulty);
            TowerBase tower = Build(5);
            // Upgrade runs directly, level times, and SetTower fills the sell menu's texts without
            // opening it; line breaks become spaces before comparing.
            for (int i = 0; i < level; i++) tower.Upgrade();
            UpgradeSellMenu menu = Get<UpgradeSellMenu>(Find<CameraController>(), "_sellMenu");
            menu.SetTower(tower);
            Assert.Equal(upgrade, Get<TMPro.TextMeshPro>(menu, "_upgradeText").text.Replace('\n', ' '));
            Assert.Equal(sell, Get<TMPro.TextMeshPro>(menu, "_sellText").text.Replace('\n', ' '));
        }
    }
}

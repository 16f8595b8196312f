/*
 * Holds game-wide tunable values for towers, sound, time scaling and the campaign, grouped in
 * nested static classes. Every field is public static and not readonly, so any code can change
 * these values while the game runs.
 */
namespace TowerDefense
{
    public class Constants
    {
        public static class Damages
        {
            public static float Laser = 200;
            public static float Tesla = 150;
            public static float Mortar = 350;
            public static float AntiAir = 20;
            public static float Cannon = 18;
            /// <summary>
            /// FreezeTower scales this by frame time and the damage multiplier to get a slowdown
            /// strength, so it is not a number of hit points.
            /// </summary>
            public static float Freeze = 0.5f;
        }
        public static class Prices
        {
            public static int Laser = 160;
            public static int Tesla = 130;
            public static int Mortar = 120;
            public static int AntiAir = 110;
            public static int Cannon = 80;
            public static int Freeze = 50;
        }
        public static class SoundVolume
        {
            /// <summary>
            /// FreezeTower fades its audio volume towards this value while it has a target.
            /// </summary>
            public static float Default = 0.5f;
        }
        public static class TimeScale
        {
            public static float EnemySpeed = 0.005f;
            public static float  EnemyLife = 0.005f;
            public static float Profit = 0.002f;
        }

        public static class Campaign
        {
            public static int TotalEnemies = 1000;
        }

        public static class Ranges
        {
            public static float AntiAir = 9f;
            public static float Cannon = 6f;
            public static float Freeze = 5f;
            public static float Laser = 8;
            public static float Mortar = 7f;
            public static float Tesla = 5f;
        }
    }

}

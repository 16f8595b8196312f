using UnityEngine;

namespace TowerDefense.Controllers
{
    /// <summary>
    /// Saves campaign stars in PlayerPrefs, keyed by stage and the difficulty set here.
    /// </summary>
    public class StarsController
    {
        private static int _difficulty = 0;

        public static void SaveStars(int seed, int stars)
        {
            PlayerPrefs.SetInt(GetMapKey(seed), stars);
        }

        public static int GetStars(int seed)
        {
            // Returns 0 for a level with no saved stars.
            return PlayerPrefs.GetInt(GetMapKey(seed));
        }

        private static string GetMapKey(int seed)
        {
            return string.Format("Level_{0}_{1}", seed, _difficulty);
        }

        public static void SetDifficulty(int difficulty)
        {
            _difficulty = difficulty;
        }

        public static int GetDifficulty()
        {
            return _difficulty;
        }
    }
}

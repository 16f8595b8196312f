/*
 * Saves and reads campaign stars per stage in PlayerPrefs under keys like Level_2_0, keyed by
 * stage and the static difficulty. That difficulty defaults to 0 and holds whatever SetDifficulty
 * last set. GetStars returns 0 for a stage never saved.
 */
using UnityEngine;

namespace TowerDefense.Controllers
{
    public class StarsController
    {
        private static int _difficulty = 0;

        public static void SaveStars(int stage, int stars)
        {
            PlayerPrefs.SetInt(GetMapKey(stage), stars);
        }

        public static int GetStars(int stage)
        {
            return PlayerPrefs.GetInt(GetMapKey(stage));
        }

        private static string GetMapKey(int stage)
        {
            return string.Format("Level_{0}_{1}", stage, _difficulty);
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

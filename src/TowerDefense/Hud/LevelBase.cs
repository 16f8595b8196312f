/*
 * Shows a level's earned stars through its LevelStars and, from LoadLevel, loads that level's map
 * by passing GameInfo a seed offset from the level number.
 */
using TowerDefense.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TowerDefense.Hud {
    public class LevelBase : MonoBehaviour {
        private LevelStars _stars;
        private int _level;

        void Start() { }

        void Update() { }

        /// <summary>
        /// Must be called before SetStarsCount or SetLevel, which use the stars without a null
        /// check.
        /// </summary>
        public void SetStars(LevelStars stars) {
            _stars = stars;
        }

        public void SetStarsCount(int count) {
            _stars.SetStarCount(count);
        }

        public void LoadLevel() {
            var gameInfo = FindObjectOfType<GameInfo>();
            if (gameInfo != null) {
                gameInfo.SetSeed(_level + 1000000001);
                gameInfo.LoadMapNow();
            }
        }

        public void SetLevel(int level) {
            _level = level;
            _stars.SetLevel(level);
        }
    }
}

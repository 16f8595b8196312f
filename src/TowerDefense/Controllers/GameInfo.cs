/*
 * Carries the menu's choices into the next scene: campaign flag, map number and difficulty. It
 * survives scene loads, and on Start it loads StageSelect for a campaign not going directly to a
 * map, and Game otherwise. Callers set its values right after AddComponent, in the same call, so
 * they are in place before Start runs. GameController later reads the values and destroys the
 * object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TowerDefense.Controllers
{
    public class GameInfo : MonoBehaviour
    {
        private bool _campaign;
        private int _mapNum;
        private int _difficulty;
        private bool _directlyToMap;

        private void Start()
        {
            DontDestroyOnLoad(gameObject);

            if (_campaign && !_directlyToMap)
            {
                SceneManager.LoadScene("StageSelect");
            }
            else
            {
                SceneManager.LoadScene("Game");
            }
        }

        public void LoadMapNow()
        {
            SceneManager.LoadScene("Game");
        }

        public void SetCampaign(bool campaign)
        {
            _campaign = campaign;
        }

        public void SetDirectlyToMap(bool directlyToMap)
        {
            _directlyToMap = directlyToMap;
        }

        public void SetSeed(int mapNum)
        {
            _mapNum = mapNum;
        }

        public int GetMapNum()
        {
            return _mapNum;
        }

        public void SetDifficulty(int difficulty)
        {
            _difficulty = difficulty;
        }

        public int GetDifficulty()
        {
            return _difficulty;
        }

        public bool IsCampaign()
        {
            return _campaign;
        }
    }
}

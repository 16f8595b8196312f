/*
 * Exposes a records row's map and time labels so GameOverController can fill them after cloning
 * the row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TowerDefense.Controllers
{
    public class GameOverItem : MonoBehaviour
    {
        [SerializeField]
        private Text _map;
        [SerializeField]
        private Text _time;

        public Text GetMap()
        {
            return _map;
        }

        public Text GetTime()
        {
            return _time;
        }
    }
}

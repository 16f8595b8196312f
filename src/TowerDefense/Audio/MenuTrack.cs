/*
 * Keeps the menu music alive across scene loads until GameController destroys it.
 */
using UnityEngine;

namespace TowerDefense.Audio
{
    public class MenuTrack : MonoBehaviour
    {
        private void Start()
        {
            DontDestroyOnLoad(this);
        }
    }
}

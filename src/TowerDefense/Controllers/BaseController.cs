using UnityEngine;

namespace TowerDefense.Controllers
{
    /// <summary>
    /// The base the enemies walk to; an enemy that reaches it takes its own life out of the base's
    /// life, and a base with no life left ends the game.
    /// </summary>
    public class BaseController : MonoBehaviour
    {
        private const float FullLife = 1000;

        private float _life = FullLife;
        private GameController _gameControl;

        private void Start()
        {
            _gameControl = FindObjectOfType<GameController>();
        }

        /// <summary>
        /// The damage is scaled by difficulty. The base is deactivated at zero life, which makes
        /// the enemies retire, and the game ends once.
        /// </summary>
        public void Damage(float damage)
        {
            if (_life <= 0) return;

            _life = Mathf.Max(0, _life - damage * _gameControl.GetBaseDamageMultiplier());

            if (_life <= 0)
            {
                gameObject.SetActive(false);
                _gameControl.GameOver();
            }
        }

        /// <summary>
        /// The share of life left: 1 when whole, 0 when destroyed.
        /// </summary>
        public float GetLife()
        {
            return _life / FullLife;
        }

        public void Reset()
        {
            _life = FullLife;
            gameObject.SetActive(true);
        }
    }
}

using TowerDefense.Controllers;
using UnityEngine;

namespace TowerDefense.Enemies {
    /// <summary>
    /// Sends copies of one enemy along the CurveTrackGenerator on the same object, from the track's
    /// first point to the base, one every GameController.GetEmitterFrequency() seconds of game
    /// time.
    /// </summary>
    public class EnemyEmitter : MonoBehaviour {
        /// <summary>
        /// Counts the enemies of all emitters together, which is what GameController.CanSpawn
        /// limits in the campaign.
        /// </summary>
        private static int _emitted;

        private GameObject _enemy;
        private float _height;
        private int _immunity;
        private float _time;
        private CurveTrackGenerator _track;
        private BaseController _base;
        private GameController _gameControl;

        public static void Reset() {
            _emitted = 0;
        }

        void Start() {
            _track = GetComponent<CurveTrackGenerator>();
            _base = FindObjectOfType<BaseController>();
            _gameControl = FindObjectOfType<GameController>();
        }

        void Update() {
            _time += GameController.deltaTime;

            var frequency = _gameControl.GetEmitterFrequency();
            if (_time < frequency) return;
            _time -= frequency;

            if (_gameControl.CanSpawn(_emitted) && _base.gameObject.activeSelf) {
                Emit();
            }
        }

        private void Emit() {
            // Placed at the track's first point but not under the track, whose children are its
            // points.
            var enemy = Instantiate(_enemy, _track.transform.GetChild(0).position, Quaternion.identity);
            var behaviour = enemy.GetComponent<EnemyBehaviour>();
            behaviour.SetBase(_base.gameObject);
            behaviour.SetPath(_track);
            behaviour.SetHeight(_height);
            behaviour.SetImmunity(_immunity);
            behaviour.SetLifeMultiplier(_gameControl.GetEnemyLife());
            _emitted++;
        }

        /// <summary>
        /// Heights above 1 make the enemy fly, so only air towers reach it.
        /// </summary>
        public void SetEnemy(GameObject enemy, float height) {
            _enemy = enemy;
            _height = height;
        }

        /// <summary>
        /// The index is the immunity of the emitted enemies: 1 makes them immune to the laser
        /// tower and 2 to the tesla tower; other values match no tower.
        /// </summary>
        public void SetIndex(int index) {
            _immunity = index;
        }
    }
}

/*
 * Moves one enemy along a sampled track toward the player's base, tracks its life and slowdown,
 * and reports how it ended to the GameController. SetBase and SetPath must run before the first
 * Update, which reads both without checks. Reaching the track's end, touching the base or dying
 * each destroys the object and calls EnemyDied, passing true only for a kill.
 */
using System;
using TowerDefense.Audio;
using TowerDefense.Controllers;
using UnityEngine;

namespace TowerDefense.Enemies {
    public class EnemyBehaviour : MonoBehaviour {
        private float _life = 100;
        private float _speed = 1;
        private float _age;
        private GameObject _explosion;
        private ProgressBarScript _lifeBar;
        private Vector3[] _track;
        private int _trackIndex;
        private GameObject _base;
        private AudioClip[] _explosionSounds;
        private float _height;
        private GameController _gameControl;
        private float _lifeMultiplier;

        private int _immunity;

        void Start() {
            _age = 0;
            _explosion = Resources.Load("Prefabs/Blood") as GameObject;
            _lifeBar = transform.Find("lifebar").GetComponent<ProgressBarScript>();
            _explosionSounds = Resources.LoadAll<AudioClip>("Audio/Mortar");
            _gameControl = FindObjectOfType<GameController>();
        }

        public void SetBase(GameObject base_) {
            _base = base_;
        }

        void Update() {
            // Removes only this component, so the enemy stops moving but stays in the scene.
            if (!_base.activeSelf) {
                Destroy(this);
                return;
            }

            var toTarget = transform.forward;
            var coveredDistance = 0f;
            var distanceToBeCovered = GameController.deltaTime * _speed * _gameControl.GetEnemySpeed();
            while (coveredDistance < distanceToBeCovered) {
                
                // Waypoints nearer than this frame's travel distance are snapped to and consumed;
                // otherwise the enemy steps toward the current waypoint and stops for the frame.
                if (_trackIndex < _track.Length) {
                    var p0 = _track[_trackIndex];
                    // The lift from _height fades to zero within 4 units of the base: a height of
                    // 2 at 1 unit away lifts the point by 0.5.
                    var t = Mathf.Min(1, Vector3.Distance(p0, _base.transform.position) / 4);
                    p0 += Vector3.up * _height * t;
                    toTarget = p0 - transform.position;
                    var distanceToCurrentTarget = Vector3.Magnitude(toTarget);
                    if (distanceToCurrentTarget < distanceToBeCovered) {
                        transform.position = p0;
                        coveredDistance += distanceToCurrentTarget;
                        _trackIndex++;
                    } else {
                        transform.position += distanceToBeCovered * Vector3.Normalize(toTarget);
                        break;
                    }
                } else {
                    Destroy(gameObject);
                    _gameControl.EnemyDied(false);
                    return;
                }
            }

            // Models face away from their direction of travel, so forward blends toward the
            // reverse of the target direction, matching what SetPath sets.
            transform.forward = Vector3.Lerp(transform.forward, -toTarget,
                GameController.deltaTime * 2500 * distanceToBeCovered);

            _age += GameController.deltaTime;
            if (_life <= 0) {
                GameObject blood = Instantiate(_explosion);
                blood.transform.position = transform.position;
                Destroy(gameObject);
                _gameControl.EnemyDied(true);
            }

            // Speed recovers by (1 - speed) times half the frame time: from 0.5 with a frame time
            // of 0.02, it gains 0.005.
            if (_speed < 1) {
                _speed += (1 - _speed) * GameController.deltaTime * 0.5f;
            }
        }

        void OnTriggerEnter(Collider other) {
            // The enemy deals all its remaining life to the base and counts as not killed.
            if (other.gameObject.name != "Base") return;
            GameObject explosionEffect = Instantiate(Resources.Load("Prefabs/Explosion") as GameObject);
            explosionEffect.transform.position = transform.position;
            AudioPlayer.Create(_explosionSounds[UnityEngine.Random.Range(0, _explosionSounds.Length)],
                explosionEffect.transform, null);
            other.gameObject.GetComponent<BaseController>().Damage(_life);
            Destroy(gameObject);
            _gameControl.EnemyDied(false);
        }

        public float GetAge() {
            return _age;
        }

        /// <summary>
        /// Applies 30 percent of the damage, ignores negative values, and fills the bar against 100
        /// times the life multiplier. With multiplier 2, life 200 and damage 100, life drops to 170
        /// and the bar shows 0.85.
        /// </summary>
        public bool Damage(float damage) {
            _life -= Math.Max(0f, damage * 0.3f);
            if (_lifeBar != null) {
                _lifeBar.SetPercentage(_life / (100f * _lifeMultiplier));
            }

            return _life <= 0;
        }

        public void SlowDown(float speed) {
            _speed *= speed;
        }

        public void SetPath(CurveTrackGenerator track) {
            // The track needs at least two points for the starting facing.
            _track = track.GetPath(10);
            transform.forward = _track[0] - _track[1];
        }

        public void SetHeight(float height) {
            _height = height;
        }

        public float GetHeight() {
            return _height;
        }

        public void SetImmunity(int immunity) {
            _immunity = immunity;
        }

        public int GetImmunity() {
            return _immunity;
        }

        /// <summary>
        /// Scales the current life, so repeated calls compound.
        /// </summary>
        public void SetLifeMultiplier(float multiplier) {
            _lifeMultiplier = multiplier;
            _life *= _lifeMultiplier;
        }
    }
}

/*
 * Tesla tower that beams continuously at up to six enemies at once. Start clones the template beam
 * mesh six times and keeps its original vertices. Each Update releases beams whose enemy left
 * range or can no longer be read. It then pairs new in-range, attackable enemies with free beams
 * under a fresh GUID key. Active beams are re-aimed, animated and deal damage that scales with
 * frame time and falls with distance. The AudioSource plays while any target is held and stops
 * when none are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TowerDefense.Enemies;
using TowerDefense.Controllers;

namespace TowerDefense.Towers
{
    public class TeslaTower : TowerBase
    {
        [SerializeField]
        private const int ZAPPER_COUNT = 6;
        [SerializeField]
        private GameObject _zapper;
        [SerializeField]
        private GameObject[] _zappers;
        /// <summary>
        /// Each Zap rebuilds the vertices from this copy, so the wobble never builds up from frame
        /// to frame.
        /// </summary>
        private Vector3[] _originalVertices;
        /// <summary>
        /// This map and _enemyZapper share the same GUID keys; StopZapping removes a key from both
        /// together.
        /// </summary>
        private Dictionary<string, EnemyBehaviour> _targets;
        private Dictionary<string, GameObject> _enemyZapper;
        private AudioSource _audio;

        protected override void Start()
        {
            base.Start();
            // CanAttack skips enemies whose GetImmunity() returns 2.
            _weaknessImmunity = 2;
            _originalVertices = _zapper.GetComponent<MeshFilter>().mesh.vertices;
            _targets = new Dictionary<string, EnemyBehaviour>();
            _zappers = new GameObject[ZAPPER_COUNT];

            for (int i = 0; i < ZAPPER_COUNT; ++i)
            {
                // Clones share the template's position, rotation and parent.
                _zappers[i] = Instantiate(_zapper, _zapper.transform.position, _zapper.transform.rotation, _zapper.transform.parent);
                _zappers[i].SetActive(false);
            }

            // The template is hidden, and only the clones are used as beams.
            _zapper.SetActive(false);

            _enemyZapper = new Dictionary<string, GameObject>();
            _damage = Constants.Damages.Tesla;
            range = Constants.Ranges.Tesla;
        }

        private void Update()
        {
            // _shootTime drives the texture scroll and vertex wobble, and TowerBase.Upgrade resets
            // it to zero.
            _shootTime += GameController.deltaTime;

            if(_audio == null)
            {
                // The AudioSource is fetched on the first frame, so play and stop checks only
                // start from the next frame.
                _audio = GetComponent<AudioSource>();
                _audio.spatialBlend = 1.0f;
                _audio.volume = Constants.SoundVolume.Default;
            }
            else
            {
                bool shouldPlay = _targets.Count > 0 && !_audio.isPlaying;
                bool shouldStop = _targets.Count == 0 && _audio.isPlaying;

                if (shouldPlay)
                {
                    _audio.Play();
                }
                if (shouldStop)
                {
                    _audio.Stop();
                }
            }

            List<string> zapperKeysToRemove = new List<string>();

            // Keys are collected and removed after the loop because a dictionary cannot change
            // while it is enumerated.
            foreach (KeyValuePair<String,EnemyBehaviour> behaviourPair in _targets)
            {
                EnemyBehaviour behaviour = _targets[behaviourPair.Key];
                try
                {
                    if (Vector3.Distance(transform.position, behaviour.transform.position) < range)
                    {
                        Zap(behaviourPair.Key);
                    }
                    else
                    {
                        zapperKeysToRemove.Add(behaviourPair.Key);
                    }
                }
                catch (System.Exception)
                {
                    // A destroyed enemy throws when its transform is read, which frees its beam
                    // here.
                    zapperKeysToRemove.Add(behaviourPair.Key);
                }
            }

            foreach (string key in zapperKeysToRemove)
            {
               StopZapping(key);
            }

            foreach (EnemyBehaviour enemy in FindObjectsOfType<EnemyBehaviour>())
            {
                if (CanAttack(enemy) && Vector3.Distance(transform.position, enemy.transform.position) < range)
                {
                    // The count cap and the ContainsValue check keep to one beam per enemy and six
                    // beams at most.
                    if(_targets.Count < ZAPPER_COUNT && !_targets.ContainsValue(enemy))
                    {
                        GameObject zapper = GetFreeZapper();

                        if(zapper != null)
                        {
                            zapper.SetActive(true);
                            string key = Guid.NewGuid().ToString();
                            _targets.Add(key, enemy);
                            _enemyZapper.Add(key, zapper);
                            Zap(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans linearly for a clone not yet paired, returning null when all six are in use.
        /// </summary>
        private GameObject GetFreeZapper()
        {
            for (int i = 0; i < _zappers.Length; ++i)
            {
                GameObject zapper = _zappers[i];

                if (!_enemyZapper.ContainsValue(zapper))
                    return zapper;
            }

            return null;
        }

        private void StopZapping(string key)
        {
            _enemyZapper[key].SetActive(false);
             _enemyZapper.Remove(key);
            _targets.Remove(key);
        }

        private void Zap(string key)
        {
            GameObject targetZapper = _enemyZapper[key];
            EnemyBehaviour target = _targets[key];

            float dist = Vector3.Distance(target.transform.position, targetZapper.transform.position);
            // The up vector points toward the main camera, turning the flat beam to face the
            // viewer.
            targetZapper.transform.LookAt(target.transform.position, Camera.main.transform.position - targetZapper.transform.position);

            Material mat = targetZapper.GetComponent<Renderer>().material;
            mat.SetTextureOffset("_MainTex", new Vector2(_shootTime * -17, 0f));
            // Brightness scales as √(1000/dist): 10× at distance 10 and about 31.6× at distance 1.
            mat.SetColor("_EmissionColor", new Color(0.0274509804f, 0.2745098039f, 0.7490196078f) * Mathf.Pow(1000.0f / dist, 0.5f));
            mat.SetFloat("_Cutoff", dist / 10f);

            Vector3 scale = targetZapper.transform.localScale;
            // Length scale is dist/10, so a target 5 units away gives a half-length beam.
            scale.z = dist / 10f;
            targetZapper.transform.localScale = scale;

            Vector3[] newVertexes = targetZapper.GetComponent<MeshFilter>().mesh.vertices;

            for (int i = 0; i < newVertexes.Length; ++i)
            {
                var speedMod = _shootTime  * 7.77f;
                var vertex = _originalVertices[i];
                // This factor is 1 at z = 5 and 0 at z = 0 and z = 10, so the wobble fades to
                // nothing at both ends.
                var scaleMod = 1 - Mathf.Pow((5f - vertex.z) / 5f, 2);

                // Four summed sines lie in [−4, 4], so x moves by at most ±1 times scaleMod.
                float wobble = Mathf.Sin(vertex.z * 0.15f + speedMod * 19);
				wobble = wobble + Mathf.Sin(vertex.z * 0.35f + speedMod * 31);
				wobble = wobble + Mathf.Sin(vertex.z * 1.25f + speedMod * 261);
				wobble = wobble + Mathf.Sin(vertex.z * 0.45f + speedMod * 161);

				newVertexes[i] = new Vector3(vertex.x + wobble * 0.25f * scaleMod, vertex.y + scaleMod * 0.5f, vertex.z);
            
            }
            targetZapper.GetComponent<MeshFilter>().mesh.vertices = newVertexes;

            // Per second this deals _damage times the level multiplier divided by distance; for
            // example, a level-0 tower at distance 2 deals half its _damage each second.
            Damage(target, GameController.deltaTime * (_damage * GetDamageMultiplier() / dist));
        }
    }
}

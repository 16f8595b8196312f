/*
 * Tower that slows enemies instead of damaging them. While it has a target it plays particles,
 * fades its sound towards the default volume and, on each Shoot, slows every enemy in the scene by
 * an amount that falls off with distance from the target. With no target it stops the particles
 * and fades to silence.
 */
using TowerDefense.Controllers;
using TowerDefense.Enemies;
using UnityEngine;

namespace TowerDefense.Towers
{
    public class FreezeTower : TowerBase
    {
        //------------------
        [SerializeField]
        private ParticleSystem _particles;
        private AudioSource _audioSource;
        //------------------
        protected override void Start()
        {
            base.Start();
            range = Constants.Ranges.Freeze;
            bulletFrequency = 0;
            _audioSource = GetComponent<AudioSource>();
            _audioSource.spatialBlend = 1f;
            _audioSource.volume = 0f;
        }
        //----------------
        private void Update()
        {
            if(target == null)
            {
                if (_particles.isPlaying) _particles.Stop();
                target = FindEnemy();
                // Each frame this moves the volume a deltaTime fraction of the way to zero, giving
                // an exponential fade.
                _audioSource.volume += (0 - _audioSource.volume) * GameController.deltaTime;
            }
            else
            {
                FindTarget();
                _audioSource.volume += (Constants.SoundVolume.Default - _audioSource.volume) * GameController.deltaTime;
            }
        }
        //-----------------
        protected override void Shoot(EnemyBehaviour enemy)
        {
            _shootTime += GameController.deltaTime;
            // Freezing time builds up across Shoot calls and scores a kill each time it passes 5
            // seconds.
            if(_shootTime > 5)
            {
                ScoreKill();
                _shootTime = 0;
            }
            if (!_particles.isPlaying)
                _particles.Play();
            var strength = GameController.deltaTime * Constants.Damages.Freeze * GetDamageMultiplier();
            // Every enemy in the scene is slowed, not only the enemies in range.
            var enemies = FindObjectsOfType<EnemyBehaviour>();
            foreach(var e in enemies)
            {
                var d = Vector3.Distance(e.transform.position, target.transform.position);
                // The falloff is 1 within one unit of the target and (1/d)^1.5 beyond that. With
                // deltaTime 0.02 and a multiplier of 1 the strength is 0.01, so an enemy 4 units
                // away gets SlowDown(0.99875).
                var f = Mathf.Pow((1f / Mathf.Max(1, d)), 1.5f);
                var t = strength * f;
                e.SlowDown(1f - t);
            }
        }
        //------------------
    }
}

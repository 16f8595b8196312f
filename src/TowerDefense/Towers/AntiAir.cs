/*
 * Tower that clears the inherited _ground flag and finds or follows a target each frame. On each
 * Shoot it plays the next particle system, damages the target and spawns sparks, and each shot
 * also adds spin to the barrel, which slows again over time.
 */
using TowerDefense.Controllers;
using TowerDefense.Enemies;
using UnityEngine;

namespace TowerDefense.Towers
{
    public class AntiAir : TowerBase
    {
        //-------------------------
        [SerializeField]
        private ParticleSystem[] _ps;
        [SerializeField]
        private Transform _barrel;
        private int _particleIndex;
        private bool _shoot;
        private float _rotatingSpeed = 0f;
        //-------------------------
        protected override void Start()
        {
            base.Start();
            _ground = false;
            _damage = Constants.Damages.AntiAir;
            range = Constants.Ranges.AntiAir;
        }
        //-------------------------
        private void Update()
        {
            // _shoot is reset every frame and set only by Shoot, so RealShoot runs only when Shoot
            // was called between this reset and the check below.
            _shoot = false;
            if(target == null)
            {
                target = FindEnemy();
            }
            else
            {
                FindTarget();
            }
            if (_shoot)
            {
                RealShoot();
            }
            _barrel.Rotate(0f, 0f, _rotatingSpeed * GameController.deltaTime);
            // The spin decays by a fraction deltaTime per frame, so at 0.02 s it keeps 98%.
            _rotatingSpeed *= (1f - GameController.deltaTime);
        }
        //------------------------
        private void RealShoot()
        {
            if (_ps.Length == 0)
                return;
            // Each shot adds 200 degrees per second of spin around the local z axis.
            _rotatingSpeed += 200f;
        }
        //------------------
        protected override void Shoot(EnemyBehaviour enemy)
        {
            base.Shoot(enemy);
            _shoot = true;
            // Cycles round-robin through _ps, starting at index 1.
            _particleIndex = (_particleIndex + 1) % _ps.Length;
            _ps[_particleIndex].Play();
            Damage(target, _damage * GetDamageMultiplier());
            Instantiate(Resources.Load("Prefabs/Sparks") as GameObject, target.transform.position, Quaternion.identity);
        }
        //------------------------
    }
}

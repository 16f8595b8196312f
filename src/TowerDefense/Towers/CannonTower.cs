/*
 * Cannon tower that keeps one target while it stays in range and records its per-frame
 * displacement in targetSpeed. Each Shoot clones the next entry of bullets in round-robin order,
 * aims the clone along the tower's forward direction and attaches a BulletBehaviour that carries
 * the target, owner and damage. The bullet steers at the target and moves 10 units per game
 * second. It damages the first enemy whose trigger it enters and destroys itself on any trigger or
 * collision, or after 10 game seconds.
 */
using TowerDefense.Controllers;
using TowerDefense.Enemies;
using UnityEngine;

namespace TowerDefense.Towers
{
    [RequireComponent(typeof(AudioSource))]
    public class CannonTower : TowerBase
    {
        //-----------------------
        protected override void Start()
        {
            base.Start();
            _damage = Constants.Damages.Cannon;
            range = Constants.Ranges.Cannon;
        }
        //----------------------
        private void Update()
        {
            if (target != null)
            {
                // A displacement per frame, not divided by time. lastTargetPos is set when the
                // target is picked and then only while it is in range.
                targetSpeed = target.transform.position - lastTargetPos;
                var dist = Vector3.Distance(transform.position, target.transform.position);
                // When the target is out of range it is dropped, and a new target is searched for
                // on the next frame.
                if (dist < range)
                {
                    FindTarget();
                    lastTargetPos = target.transform.position;
                }
                else
                {
                    target = null;
                }
            }
            else
            {
                target = FindEnemy();
                if (target != null)
                {
                    // Recording the position on pickup keeps the first targetSpeed to one frame's
                    // movement.
                    lastTargetPos = target.transform.position;
                    FindTarget();
                }
            }
        }
        //--------------------
        protected override void Shoot(EnemyBehaviour enemyBehaviour)
        {
            base.Shoot(enemyBehaviour);
            var current = bullets[bulletIndex];

            // The rotation passed here is replaced on the next line, so the bullet's heading comes
            // only from the tower's forward direction.
            var bullet = Instantiate(current, current.transform.position, Quaternion.Euler(current.transform.forward));
            bullet.transform.forward = transform.forward;
            var bulletBehaviour = bullet.AddComponent<BulletBehaviour>();
            bulletBehaviour.SetTarget(target.transform);
            bulletBehaviour.SetOwner(this);
            // The damage is fixed at fire time, using the multiplier current at that moment.
            bulletBehaviour.SetDamage(_damage * GetDamageMultiplier());
            // The bullet is activated only after its target, owner and damage are set.
            bullet.SetActive(true);
            bulletIndex = (bulletIndex + 1) % bullets.Length;
        }
        //-----------------------
        internal class BulletBehaviour : Projectile
        {
            //--------------------
            private float _age;
            private GameObject _sparks;
            //-------------------
            private Transform _target;
            //------------------
            private void Start()
            {
                _age = 0;
                _sparks = Resources.Load("Prefabs/Sparks") as GameObject;
            }
            //-----------------
            private void Update()
            {
                if(_target != null)
                this.transform.forward = _target.position - transform.position;
                transform.position += transform.forward * GameController.deltaTime * 10;
                _age += GameController.deltaTime;
                // Bullets that never hit anything are removed after 10 game seconds.
                if (_age > 10) Destroy(gameObject);
            }
            //------------
            public void SetTarget(Transform target)
            {
                _target = target;
            }
            //------------------
            private void OnTriggerEnter(Collider other)
            {
                var enemy = other.GetComponent<EnemyBehaviour>();
                if(enemy!=null)
                {
                    Damage(enemy, _damage);
                    // The sparks point away from the enemy's centre.
                    Instantiate(_sparks, transform.position, Quaternion.identity).transform.forward = transform.position - other.transform.position;
                }
                // Any trigger, whether enemy or not, ends the bullet.
                Destroy(gameObject);
            }
            //------------------
            private void OnCollisionEnter(Collision other)
            {

                Destroy(gameObject);
            }
            //------------------
        }
    }
}

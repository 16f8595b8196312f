/*
 * Mortar tower that only targets ground enemies and lobs bombs at them. Update records the
 * target's per-frame displacement into targetSpeed, which TowerBase.FindTarget uses to lead its
 * aim. It drops targets that leave range and otherwise takes the nearest attackable enemy. Shoot
 * clones the next bullet template and attaches a BombBehaviour, which arcs to where the enemy
 * stood at firing time. The bomb deals falloff splash damage to grounded enemies, credited to this
 * tower.
 */
using UnityEngine;
using TowerDefense.Audio;
using TowerDefense.Controllers;
using TowerDefense.Enemies;

namespace TowerDefense.Towers
{
    [RequireComponent(typeof(AudioSource))]
    public class MortarTower : TowerBase
    {
        [SerializeField]
        private Transform _pivot;

        protected override void Start()
        {
            base.Start();

            // With _air false, CanAttack accepts only enemies whose height is below 1.
            _air = false;
            _damage = Constants.Damages.Mortar;
            range = Constants.Ranges.Mortar;
        }

        private void Update()
        {
            if (target != null)
            {
                // Measured before lastTargetPos is updated, so this is the movement over the last
                // frame.
                targetSpeed = target.transform.position - lastTargetPos;

                if (Vector3.Distance(transform.position, target.transform.position) < range)
                {
                    FindTarget();
                    lastTargetPos = target.transform.position;
                }
                else
                {
                    // Next frame takes the else branch and searches for a new enemy.
                    target = null;
                }
            }
            else
            {
                target = FindEnemy();
                if (target != null)
                {
                    lastTargetPos = target.transform.position;
                }
                FindTarget();
            }

            Vector3 angle = _pivot.transform.localEulerAngles;
            // Sets the pivot's pitch to the negative of its parent's pitch, cancelling the
            // parent's tilt.
            angle.x = -_pivot.transform.parent.localEulerAngles.x;
            _pivot.transform.localEulerAngles = angle;
        }

        protected override void Shoot(EnemyBehaviour enemyBehaviour)
        {
            base.Shoot(enemyBehaviour);
            GameObject bullet = bullets[bulletIndex];
            GameObject bulletObj = Instantiate(bullet, bullet.transform.position, Quaternion.Euler(bullet.transform.forward));
            // Overrides the rotation given at Instantiate, so the bomb leaves along the tower's
            // facing.
            bulletObj.transform.forward = transform.forward;
            BombBehaviour bombBehaviour = bulletObj.AddComponent<BombBehaviour>();
            // Takes a snapshot of the enemy's position, so the bomb lands where the enemy was and
            // does not track it.
            bombBehaviour.SetTarget(enemyBehaviour.transform.position);
            bombBehaviour.SetOwner(this);
            // A random shoot clip doubles as the explosion sound.
            bombBehaviour.SetExplosionSound(shootSounds[Random.Range(0, shootSounds.Length)]);
            bombBehaviour.SetDamage(_damage * GetDamageMultiplier());
            bulletObj.SetActive(true);
            // Cycles round-robin through the bullet templates.
            bulletIndex = (bulletIndex + 1) % bullets.Length;
        }

        /// <summary>
        /// This is a bomb on a parabolic arc. It flies for _flightTime seconds, then explodes with
        /// splash damage that falls off with distance.
        /// </summary>
        internal class BombBehaviour : Projectile
        {
            private float _age;
            private const float _flightTime = 1.0f;
            private GameObject _explosion;
            private Vector3 _target;
            private Vector3 _start;
            private float _height;
            private AudioClip _explosionSound;
            /// <summary>
            /// Guards Explode so damage is dealt and the bomb destroyed once.
            /// </summary>
            private bool _exploded;

            private void Start()
            {
                _age = 0.0f;
                // The explosion prefab is loaded from Resources each time a bomb starts.
                _explosion = Resources.Load("Prefabs/Explosion") as GameObject;
            }

            public void SetExplosionSound(AudioClip sound)
            {
                _explosionSound = sound;
            }

            private void Update()
            {
                // Uses the game controller's delta time, so bombs follow the game clock rather
                // than Unity's.
                _age += GameController.deltaTime;
                // This is a straight lerp from start to target plus a bump of
                // _height*(1-(2|t-0.5|)^2). With _flightTime 1 the bump is 0 at t=0 and t=1 and equals
                // _height at t=0.5.
                transform.position = Vector3.Lerp(_start, _target, _age / _flightTime) + Vector3.up * _height * (1 - Mathf.Pow(Mathf.Abs(_age - 0.5f) * 2.0f / _flightTime, 2));
                
                // Lerp clamps past t = 1, so on this first frame past one second the bomb sits at
                // the target.
                if(_age > _flightTime)
                {
                    Explode();
                }
            }

            private void Explode()
            {
                // Several contacts in one step, or the flight's end, reach here before Destroy
                // takes effect; the bomb explodes once.
                if (_exploded)
                {
                    return;
                }
                _exploded = true;
                foreach(EnemyBehaviour enemyBehaviour in FindObjectsOfType<EnemyBehaviour>())
                {
                    // Uses the same height threshold as the ground check in CanAttack.
                    if(enemyBehaviour.GetHeight() < 1)
                    {
                        float distance = Mathf.Max(1.0f, Vector3.Distance(enemyBehaviour.transform.position, transform.position));
                        // Distance is floored at 1, so the factor peaks at 0.95, and it reaches
                        // zero beyond √20 ≈ 4.47. For example, 2 units away gives 0.25 − 0.05 =
                        // 0.2 of the damage.
                        float mod = Mathf.Max(0.0f, Mathf.Pow(1.0f / distance, 2) - 0.05f);

                        if(mod > 0.0f)
                        {
                            float dmg = _damage * mod;
                            Damage(enemyBehaviour, dmg);
                        }
                    }
                }

                // The explosion prefab is spawned pitched −90° about x.
                Instantiate(_explosion, transform.position, Quaternion.Euler(new Vector3(-90, 0, 0)));
                AudioPlayer.Create(_explosionSound, transform, null); 
                Destroy(gameObject);
            }

            void OnTriggerEnter(Collider other)
            {
                // Contact with any enemy detonates the bomb, but only grounded enemies take damage
                // in Explode.
                if (other.GetComponent<EnemyBehaviour>() != null)
                {
                    Explode();
                    Destroy(gameObject);
                }
            }

            public void SetTarget(Vector3 position)
            {
                _target = position;
                // The start point is read here, so SetTarget must be called after the bomb has
                // been placed at its spawn point.
                _start = transform.position;
                // Arc height is inversely proportional to range: a 5-unit throw peaks 2 units up
                // and a 20-unit throw only 0.5.
                _height = 10.0f / Vector3.Distance(_target, _start);
            }
        }
    }
}

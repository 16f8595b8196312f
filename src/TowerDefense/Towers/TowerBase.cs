/*
 * Shared tower logic that finds the nearest attackable enemy in range, turns toward a led aim
 * point and fires at a set rate once aligned. Towers level up from kills. Subclasses set damage,
 * range and air or ground flags in Start, drive targeting from their own Update, and override
 * Shoot. Projectile damage routes back through Damage so kills are counted. Each level needs more
 * kills, recolours the renderers and progress bar and raises the damage multiplier, up to level 6.
 */
using UnityEngine;
using TowerDefense.Controllers;
using TowerDefense.Enemies;
using TowerDefense.Audio;

namespace TowerDefense.Towers
{
    public class TowerBase : MonoBehaviour
    {
        [SerializeField]
        protected float _damage = 10f;
        [SerializeField]
        protected float range = 5.0f;
        [SerializeField]
        protected float bulletFrequency = 0.5f;
        [SerializeField]
        protected GameObject[] bullets;
        [SerializeField]
        protected AudioClip[] shootSounds;
        [SerializeField]
        protected Renderer[] _renderers;

        protected int bulletIndex = 0;
        protected EnemyBehaviour target;
        protected Vector3 lastTargetPos;
        protected Vector3 targetSpeed;
        protected float lastShotTime;

        protected bool _air = true;
        protected bool _ground = true;
        /// <summary>
        /// Kills needed to leave each level, indexed by _level.
        /// </summary>
        private int[] _killsPerLevel = new int[] { 10, 20, 30, 50, 80, 130, 210 };
        protected int _kills;
        protected float _shootTime;
        protected int _level;
        protected int _weaknessImmunity;
        private ProgressBarScript _progressBar;
        private Color _color;
        /// <summary>
        /// Set in OnDestroy so kills credited by projectiles still in flight after the tower is
        /// gone are ignored.
        /// </summary>
        private bool _dead;

        protected virtual void Start()
        {
            // Bullets serve as hidden templates, and subclasses clone and activate them.
            foreach (GameObject bullet in bullets)
            {
                bullet.SetActive(false);
            }

            CreateBar();
        }

        private ProgressBarScript CreateBar()
        {
            GameObject behaviourObject = new GameObject();
            behaviourObject.name = "ProgressBar";
            // The bar hangs off the tower's parent, 4 units up, and SetLevel then colours it for
            // the current level.
            behaviourObject.transform.parent = transform.parent;
            _progressBar = behaviourObject.AddComponent<ProgressBarScript>();
            _progressBar.SetColor(Color.yellow);
            _progressBar.scale = 0.1f;
            behaviourObject.transform.localPosition = Vector3.up * 4;
            behaviourObject.GetComponent<Renderer>().material = new Material(Shader.Find("Unlit/Transparent")); 
            SetLevel(_level);

            return _progressBar;
        }

        protected void PlaySound(AudioClip shootSound)
        {
            // This needs an AudioSource on the same object.
            AudioSource audio = GetComponent<AudioSource>();
            audio.spatialBlend = 1.0f;
            audio.volume = Constants.SoundVolume.Default;
            audio.clip = shootSound;
            audio.loop = false;
            audio.Play();
        }

        protected EnemyBehaviour FindEnemy()
        {
            EnemyBehaviour closestEnemy = null;
            float distance = float.MaxValue;

            foreach (EnemyBehaviour enemy in FindObjectsOfType<EnemyBehaviour>())
            {
                if (CanAttack(enemy))
                {
                    var newDist = Vector3.Distance(transform.position, enemy.transform.position);

                    // Only enemies strictly within range count, and the closest one wins.
                    if (newDist < range && distance > newDist)
                    {
                        distance = newDist;
                        closestEnemy = enemy;
                    }
                }
            }

            return closestEnemy;
        }

        public bool CanAttack(EnemyBehaviour behaviour)
        {
            float enemyHeight = behaviour.GetHeight();
            bool isImmune = (_weaknessImmunity > 0) && behaviour.GetImmunity() == _weaknessImmunity;
            // The threshold is height 1, so an enemy at exactly 1 matches neither air nor ground.
            // Immunity only applies when _weaknessImmunity is positive.
            return ((_air && enemyHeight > 1) || (_ground && enemyHeight < 1)) && !isImmune;
        }

        protected void FindTarget()
        {
            if (target != null)
            {
                // The shot timer only advances while a target is held.
                lastShotTime += GameController.deltaTime;

                if (Vector3.Distance(transform.position, target.transform.position) > range)
                {
                    target = null;
                    return;
                }

                // The lead grows with distance. For example, an enemy 10 units away moving 0.02
                // per frame is aimed 1 unit ahead.
                Vector3 dir = Vector3.Normalize(target.transform.position + targetSpeed * 5 * Vector3.Distance(target.transform.position, transform.position) - transform.position);

                // Firing waits until facing and aim direction, both unit vectors, differ by less
                // than 0.1.
                if (Vector3.Magnitude(transform.forward - dir) < 0.1f)
                {
                    if (bulletFrequency > 0)
                    {
                        // Long frames fire catch-up shots: a timer of 1.2 at a 0.5 interval fires
                        // twice and leaves 0.2.
                        while (lastShotTime > bulletFrequency)
                        {
                            lastShotTime -= bulletFrequency;
                            Shoot(target);
                        }
                    }
                    else
                    {
                        Shoot(target);
                    }

                }

                // The turn uses a Slerp factor of 20 times the frame time, so it speeds up on
                // longer frames.
                transform.forward = Vector3.Slerp(transform.forward, dir, GameController.deltaTime * 20);
            }
        }
        protected virtual void Shoot(EnemyBehaviour enemy)
        {
            _shootTime += GameController.deltaTime;

            if(shootSounds != null && shootSounds.Length > 0)
            {
                PlaySound(shootSounds[Random.Range(0,shootSounds.Length)]);
            }
            
        }

        public void Damage(EnemyBehaviour enemy, float damage)
        {
            // A true return from the enemy counts as a kill for this tower.
            if (enemy.Damage(damage))
            {
                ScoreKill();
            }
        }

        protected void ScoreKill()
        {
            if (_dead)
            {
                return;
            }

            _kills++;

            // Once at level 6, no more progress is tracked and the bar is removed.
            if (_level < 6)
            {
                if(_progressBar == null)
                {
                    CreateBar();
                }

                var kills = _killsPerLevel[_level];
                // For example, at level 2 with 15 kills against a need of 30, the bar shows 0.5.
                _progressBar.SetPercentage(_kills / (float)kills);

                if (_kills >= kills)
                {
                    Upgrade();
                }
            }
            else
            {
                if (_progressBar != null)
                {
                    Destroy(_progressBar.gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            _dead = true;
        }

        private void SetLevel(int level)
        {
            _level = level;

            switch (_level)
            {
                case 0:
                    SetLevelColor(Color.blue);
                    break;
                case 1:
                    SetLevelColor(Color.cyan);
                    break;
                case 2:
                    SetLevelColor(Color.green);
                    break;
                case 3:
                    SetLevelColor(Color.yellow);
                    break;
                case 4:
                    SetLevelColor(Color.Lerp(Color.yellow, Color.red, 0.5f));
                    break;
                case 5:
                    SetLevelColor(Color.red);
                    break;
                case 6:
                    SetLevelColor(Color.black);
                    break;
            }
        }

        public int GetLevel()
        {
            return _level;
        }

        private void SetLevelColor(Color color)
        {
            _color = color;
            _progressBar.SetColor(color);

            foreach(Renderer renderer in _renderers)
            {
                renderer.material.SetColor("_Color", color);
            }
        }

        protected float GetDamageMultiplier()
        {
            // The multiplier is 1 + 3·(level/6)^1.5: 1 at level 0, about 2.06 at level 3 and 4 at
            // level 6.
            return 1.0f + Mathf.Pow(_level / 6f, 1.5f) * 3.0f;
        }

        public void Upgrade()
        {
            if (_level < 6)
            {
                SetLevel(_level + 1);
                // Kills restart for the next threshold, and _shootTime also resets.
                _kills = 0;
                _shootTime = 0;
            }
        }

        public float GetRange()
        {
            return range;
        }

        public Color GetColor()
        {
            return _color;
        }
    }
}

/*
 * Beam tower: each Shoot stretches the _laser transform to full width and to the enemy's distance
 * and deals damage. Update narrows the beam every frame so it fades between shots.
 */
using TowerDefense.Controllers;
using TowerDefense.Enemies;
using UnityEngine;

namespace TowerDefense.Towers
{
    public class LaserTower : TowerBase
    {
        //-------------------------
        [SerializeField]
        Transform _laser;
        //-------------------------
        protected override void Start()
        {
            base.Start();
            _weaknessImmunity = 1;
            _damage = Constants.Damages.Laser;
            range = Constants.Ranges.Laser;
            // The beam starts at zero scale, so it is active but invisible until the first shot.
            _laser.transform.localScale = Vector3.zero;
            _laser.gameObject.SetActive(true);
        }
        //------------------------
        private void Update()
        {
            if (target == null)
            {
                target = FindEnemy();
            }
            else
            {
                FindTarget();
            }
            var scale = _laser.transform.localScale;
            // The width shrinks by a factor of (1 − deltaTime)^25 per frame, so at 0.02 s it is
            // about 0.60 of the previous width.
            scale.x = scale.y = scale.x * Mathf.Pow((1 - GameController.deltaTime), 25);
            _laser.transform.localScale = scale;
        }
        //------------------------
        protected override void Shoot(EnemyBehaviour enemy)
        {
            base.Shoot(enemy);
            var scale = _laser.localScale;
            scale.x = scale.y = 1f;
            scale.z = Vector3.Distance(_laser.transform.position, enemy.transform.position);
            _laser.localScale = scale;
            Damage(enemy, _damage * GetDamageMultiplier());
        }
        //-----------------
    }
}

/*
 * Base for projectiles that carry a damage value and their firing tower. Hits go through the
 * owner's Damage, so kills count toward that tower's level.
 */
using UnityEngine;
using TowerDefense.Enemies;

namespace TowerDefense.Towers
{
    public class Projectile : MonoBehaviour
    {
        protected TowerBase _owner;
        protected float _damage = 10f;

        public void SetDamage(float damage)
        {
            _damage = damage;
        }

        protected void Damage(EnemyBehaviour enemy, float damage)
        {
            _owner.Damage(enemy, damage);
        }

        public void SetOwner(TowerBase tower)
        {
            _owner = tower;
        }
    }
}

/*
 * Lets the player flick the mouse right to choose selling or left to choose upgrading the tower
 * passed to SetTower, then carries out the choice through SellOrUpgrade. Update slides a box to
 * the chosen side and sets its tint through UpdatePrice, which also rewrites both labels. Prices
 * come from per-type tables picked by GetTowerIndex, the tower's level and the game controller's
 * multiplier. Sell refunds half of everything paid and replaces the tower's slot with a random
 * scenery prop.
 */
using System;
using TMPro;
using TowerDefense.Controllers;
using TowerDefense.Towers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TowerDefense.Menus
{
    public class UpgradeSellMenu : MonoBehaviour
    {
        [SerializeField] private Transform _box;
        [SerializeField] private Renderer _bgRenderer;

        [SerializeField] private TextMeshPro _upgradeText;
        [SerializeField] private TextMeshPro _sellText;
        
        private Vector3 _move;

        private int _index;

        private TowerBase _selectedTower;

        /// <summary>
        /// Both per-type tables follow GetTowerIndex's order, cannon 0 through laser 5;
        /// _upgradeScale is indexed by the current level, 0 to 5.
        /// </summary>
        private readonly int[] _upgradePrices = {30, 30, 40, 40, 60, 60};
        private readonly int[] _sellPrices = {Constants.Prices.Cannon, Constants.Prices.Mortar, Constants.Prices.AntiAir, Constants.Prices.Freeze, Constants.Prices.Tesla, Constants.Prices.Laser};
        private readonly int[] _upgradeScale = {1, 2, 4, 7, 11, 16};
        private const float SellPercentage = 0.5f;

        private GameController _gameControl;
        
        private void Start()
        {
            _pos = Vector3.right * 3.5f;
        }
        
        private Vector3 _pos;
        
        private void Update()
        {
            var move = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0);
            _move += move;
            // Summed sideways motion beyond 5 picks a side: positive x sets index 0 (sell, box on
            // the right) and negative x sets index 1 (upgrade, box on the left). The sum fades 2%
            // a frame, so this keeps firing for several frames after a flick.
            if (Math.Abs(_move.x) > 5)
            {
                _pos = Vector3.right * -3.5f;
                if (_move.x > 0)
                {
                    _pos = Vector3.right * 3.5f;
                    _index = 0;
                    SetAvailable(true);
                }
                else
                {
                    _index = 1;
                    UpdatePrice();
                }
            }

            _box.localPosition = Vector3.Lerp(_box.localPosition, _pos, Time.deltaTime * 10);
            
            _move *= 0.98f;
        }

        public void SetTower(TowerBase tower)
        {
            _selectedTower = tower;
            UpdatePrice();
        }

        private void SetAvailable(bool available)
        {
            // Greenish when available and reddish otherwise, at the same alpha; reading .material
            // gives this renderer its own material instance.
            _bgRenderer.material.SetColor("_TintColor", available ? new Color(190/255f, 255/255f, 173/255f, 114/255f) : new Color(255/255f, 143/255f, 132/255f, 114/255f));
        }

        public void UpdatePrice()
        {
            if (_index == 0)
            {
                SetAvailable(true);
            }
            // Level 6 is the cap, matching the six entries of _upgradeScale; on the sell side the
            // tint stays green regardless of cost.
            if (_selectedTower != null && _selectedTower.GetLevel() >= 6)
            {
                if (_index == 1)
                {
                    SetAvailable(false);
                }
                _upgradeText.text = "NO UPGRADES\nAVAILABLE";
            }
            else
            {
                var buyPrice = GetUpgradePrice();
                if (_index == 1)
                {
                    SetAvailable(GetGameControl().CanBuy(buyPrice));
                }

                _upgradeText.text = $"UPGRADE TOWER\nFOR {buyPrice} CREDITS";
            }

            var sellPrice = GetSellPrice();
            _sellText.text = $"SELL TOWER\nFOR {sellPrice} CREDITS";
        }

        private GameController GetGameControl()
        {
            if (_gameControl == null)
            {
                _gameControl = FindObjectOfType<GameController>();
            }

            return _gameControl;
        }

        /// <summary>
        /// The next level costs the type's base times the current level's scale times the
        /// multiplier, truncated, so a level-2 cannon at multiplier 1 costs 30 × 4 = 120. With no
        /// tower or an unlisted type the result is int.MaxValue, and at the cap it is 0.
        /// </summary>
        private int GetUpgradePrice()
        {
            if (_selectedTower == null)
            {
                return int.MaxValue;
            }
            var level = _selectedTower.GetLevel();
            if (level >= 6)
            {
                return 0;
            }
            var index = GetTowerIndex();
            if (index < 0)
            {
                return int.MaxValue;
            }

            return (int) (_upgradePrices[index] * _upgradeScale[level] * GetGameControl().GetPriceMultiplier());
        }

        /// <summary>
        /// Adds the scaled base price to each upgrade already paid, truncating every term, then
        /// halves it; a level-2 cannon at multiplier 1 with base 100 gives (100 + 60 + 30) / 2 =
        /// 95.
        /// </summary>
        private int GetSellPrice()
        {
            if (_selectedTower == null)
            {
                return 0;
            }
            var level = _selectedTower.GetLevel();
            var index = GetTowerIndex();
            
            if (index < 0)
            {
                return 0;
            }
            
            var price = (int) (_sellPrices[index] * GetGameControl().GetPriceMultiplier());
            for (var i = level; i > 0; i--)
            {
                price += (int) (_upgradePrices[index] * _upgradeScale[i - 1] * GetGameControl().GetPriceMultiplier());
            }

            return (int) (price * SellPercentage);
        }

        private int GetTowerIndex()
        {
            // Separate ifs rather than else-ifs mean the last matching check wins; a type not
            // listed gives −1.
            var index = -1;
            if (_selectedTower is CannonTower)
            {
                index = 0;
            }
            if (_selectedTower is MortarTower)
            {
                index = 1;
            }
            if (_selectedTower is AntiAir)
            {
                index = 2;
            }
            if (_selectedTower is FreezeTower)
            {
                index = 3;
            }
            if (_selectedTower is TeslaTower)
            {
                index = 4;
            }
            if (_selectedTower is LaserTower)
            {
                index = 5;
            }

            return index;
        }
        
        public void Upgrade()
        {
            if (_selectedTower == null)
            {
                return;
            }
            var price = GetUpgradePrice();
            if (GetGameControl().CanBuy(price))
            {
                GetGameControl().Spend(price);
                _selectedTower.Upgrade();    
            }
        }

        public void Sell()
        {
            if (_selectedTower == null)
            {
                return;
            }
            var price = GetSellPrice();
            GetGameControl().Earn(price);
            // The tower's parent is its slot: its position and parent are read first, the slot is
            // destroyed at frame end, and a random prefab from Resources/Prefabs/Scenario takes
            // its place under the same grandparent. The folder must hold at least one prefab.
            var parent = _selectedTower.transform.parent;
            var parentPos = parent.position;
            var parentParent = parent.parent;
            Destroy(_selectedTower.transform.parent.gameObject);
            var prefabs = Resources.LoadAll<GameObject>("Prefabs/Scenario");
            var prop = Instantiate(prefabs[Random.Range(0, prefabs.Length)]);
            prop.name = "prop";
            prop.transform.position = parentPos;
            prop.transform.parent = parentParent;
        }

        public void SellOrUpgrade()
        {
            if (_index == 0)
            {
                Sell();
            }
            else
            {
                Upgrade();
            }
        }
    }
}

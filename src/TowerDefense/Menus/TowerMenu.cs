/*
 * Shows a ring of tower models that the player picks from by flicking the mouse, along with an
 * arrow, a name, a cost and three stat bars for the picked tower. Init builds the price table
 * once, from either Start or the first UpdatePrice. Each frame, Update lays the towers on a circle
 * facing the camera and turns the summed mouse motion into a slot. A changed slot goes to
 * UpdateTower, which fires onIndexUpdate and rewrites the labels. UpdatePrice swaps materials to
 * mark the towers the player cannot afford, and ExecuteInEditMode lets Update run in the editor as
 * well.
 */
using System;
using TMPro;
using TowerDefense.Controllers;
using TowerDefense.Towers;
using UnityEngine;

namespace TowerDefense.Menus
{
    [ExecuteInEditMode]
    public class TowerMenu : MonoBehaviour
    {
        [SerializeField] private GameObject[] _towers;
        [SerializeField] private Transform _arrow;
        [SerializeField] private TextMeshPro _name;
        [SerializeField] private TextMeshPro _type;
        [SerializeField] private Transform _dmg;
        [SerializeField] private Transform _rng;
        [SerializeField] private Transform _fre;
        [SerializeField] private Material _buyMaterial;
        [SerializeField] private Material _cantBuyMaterial;
        [SerializeField] private float _radius = 3;
        [SerializeField] private float _pointDist = 3;
        [SerializeField] private Camera _pointToCamera;

        public Action<int> onIndexUpdate;

        /// <summary>
        /// Arrow angles in radians: _angle is the snapped target slot and _lerpAngle is the
        /// smoothed angle actually drawn; _lastChange counts the seconds since the slot last
        /// changed.
        /// </summary>
        private float _angle;
        private float _lerpAngle;
        private float _lastChange;

        private int _index;
        private int[] _prices;
        private bool[] _available;
        private GameController _gameControl;
        
        private void Start()
        {
            Init();
        }

        private bool _initiated;
        
        private void Init()
        {
            // Start and UpdatePrice both call Init, and either may come first, so this flag turns
            // the second call into a no-op.
            if (_initiated)
            {
                return;
            }
            _initiated = true;
            _gameControl = FindObjectOfType<GameController>();
            _prices = new int[_towers.Length];
            _available = new bool[_towers.Length];
            var price = new []
            {
                Constants.Prices.Tesla,
                Constants.Prices.Laser,
                Constants.Prices.Freeze,
                Constants.Prices.Cannon,
                Constants.Prices.AntiAir,
                Constants.Prices.Mortar,
            };
            // Base prices repeat every six towers through the modulo, and each is scaled by the
            // game's multiplier and then truncated by the cast, so a base of 105 at 0.9 gives
            // 94.5, stored as 94. Every slot starts as available.
            for (var i = 0; i < _prices.Length; i++)
            {
                _prices[i] = (int)(price[i % price.Length] * _gameControl.GetPriceMultiplier());
                _available[i] = true;
            }
        }

        /// <summary>
        /// Mouse motion summed over frames; Update shrinks it by 2% each frame, so old motion fades
        /// and a still mouse stops selecting.
        /// </summary>
        private Vector3 _move;
        
        private void Update()
        {
            _lastChange += Time.deltaTime;
            if (_towers != null && _towers.Length != 0)
            {
                // Tower i sits at angle i times 2π/n on a circle of _radius, lowered by one unit;
                // with six towers and radius 3, tower 1 lands at (1.5, 1.6, 0).
                var towerAngle = Math.PI * 2 / _towers.Length;
                for (var i = 0; i < _towers.Length; i++)
                {
                    var obj = _towers[i];

                    var x = Mathf.Cos((float)towerAngle * i) * _radius;
                    var y = Mathf.Sin((float)towerAngle * i) * _radius - 1f;
                    obj.transform.localPosition = new Vector3(x, y, 0);

                    // All towers look at one point, _pointDist from the menu's centre toward the
                    // camera, using the camera's up so they stay upright on screen.
                    var point = transform.position + (_pointToCamera.transform.position - transform.position).normalized * _pointDist;
                    obj.transform.LookAt(point, _pointToCamera.transform.rotation * Vector3.up);
                }

                var move = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0);
                _move += move;

                // step is slots per radian; the flick direction is atan2 of the negated summed
                // motion, rounding angle times step picks the slot, and rem is that slot's angle
                // less the same half-step offset, which the arrow aims at.
                var step = _towers.Length / (float) (2 * Math.PI);
                var angle = (float) (Math.Atan2(-_move.x, -_move.y) + step / 2);

                var rem = Mathf.Round(angle * step) / step - step / 2;

                // A change needs the summed motion divided by this frame's duration to exceed 20,
                // a slot more than half a step from the current target, and 0.1 s since the last
                // change. With six towers, a push straight down gives angle 0.48, slot 0 and index
                // (0+2+6)%6 = 2, while a push right gives −π/2, slot −1 and index 1.
                if (_move.magnitude / Time.deltaTime > 20 && Math.Abs(rem - _angle) > step / 2 && _lastChange > 0.1f)
                {
                    // The +2 offset maps the rounded slot to the index used by UpdateTower; a push
                    // straight up can round to either end of the circle, so the index wraps round.
                    var index = (Mathf.RoundToInt(Mathf.Round(angle * step) / step) + 2 + _towers.Length) % _towers.Length;
                    UpdateTower(index);
                    _angle = rem;
                    _lastChange = 0;
                    // Shifting _lerpAngle by a full turn keeps it within π of the new target so
                    // the arrow turns the short way; from 3.0 toward −3.0 it becomes 3.0−2π ≈
                    // −3.28.
                    if (_lerpAngle - _angle > Mathf.PI)
                    {
                        _lerpAngle -= Mathf.PI * 2;
                    }
                    if (_lerpAngle - _angle < -Mathf.PI)
                    {
                        _lerpAngle += Mathf.PI * 2;
                    }
                }

                // Each frame closes 10 × deltaTime of the gap, about a sixth at 60 fps; the result
                // is converted to degrees for the arrow's z rotation.
                _lerpAngle += (_angle - _lerpAngle) * Time.deltaTime * 10;
                _arrow.localEulerAngles = new Vector3(0, 0, _lerpAngle * 180 / Mathf.PI);
            }
            // Aims the menu's forward along the camera's backward axis with the camera's up, so it
            // faces the camera; this runs even with no towers.
            transform.LookAt(transform.position + _pointToCamera.transform.rotation * -Vector3.forward, _pointToCamera.transform.rotation * Vector3.up);
            _move *= 0.98f;
        }

        private void OnEnable()
        {
            // The delegate is invoked without a null check, so a listener must be attached before
            // this object is enabled.
            onIndexUpdate(_index);
        }

        /// <summary>
        /// Returns early on the current slot, so listeners and labels change only on a real change;
        /// because SetIndex writes _index directly, picking that same slot afterwards triggers
        /// nothing.
        /// </summary>
        private void UpdateTower(int index)
        {
            if (_index == index)
            {
                return;
            }

            _index = index;
            onIndexUpdate(_index);
            // Slots 0 to 4 have their own labels, and any other index, 5 included, falls to the
            // Mortar default. The cost labels read _prices[0] to [5], so six prices must exist.
            // Stat values are bar segment counts from 0 to 5.
            switch (index)
            {
                case 0:
                    _name.text = "TESLA\nTOWER";
                    _type.text = "AIR GROUND\nCOST " + _prices[0];
                    SetIntensity(_dmg, 2);
                    SetIntensity(_rng, 3);
                    SetIntensity(_fre, 5);
                    break;
                case 1:
                    _name.text = "LASER\nTOWER";
                    _type.text = "AIR GROUND\nCOST " + _prices[1];
                    SetIntensity(_dmg, 3);
                    SetIntensity(_rng, 4);
                    SetIntensity(_fre, 1);
                    break;
                case 2:
                    _name.text = "FREEZE\nTOWER";
                    _type.text = "AIR GROUND\nCOST " + _prices[2];
                    SetIntensity(_dmg, 0);
                    SetIntensity(_rng, 3);
                    SetIntensity(_fre, 5);
                    break;
                case 3:
                    _name.text = "CANNON\nTOWER";
                    _type.text = "AIR GROUND\nCOST " + _prices[3];
                    SetIntensity(_dmg, 3);
                    SetIntensity(_rng, 2);
                    SetIntensity(_fre, 4);
                    break;
                case 4:
                    _name.text = "ANTI\nAIRCRAFT";
                    _type.text = "AIR\nCOST " + _prices[4];
                    SetIntensity(_dmg, 4);
                    SetIntensity(_rng, 4);
                    SetIntensity(_fre, 5);
                    break;
                default:
                    _name.text = "MORTAR\nTOWER";
                    _type.text = "GROUND\nCOST " + _prices[5];
                    SetIntensity(_dmg, 5);
                    SetIntensity(_rng, 4);
                    SetIntensity(_fre, 2);
                    break;
            }
        }

        /// <summary>
        /// Shows the first intensity children of the bar and hides the rest, so 3 lights three
        /// segments.
        /// </summary>
        private void SetIntensity(Transform bar, int intensity)
        {
            for (var i = 0; i < bar.childCount; i++)
            {
                bar.GetChild(i).gameObject.SetActive(intensity > i);
            }
        }

        public int GetIndex()
        {
            return _index;
        }

        /// <summary>
        /// Slot i is judged against _prices[order[i]], so slot 0 is checked against _prices[4] and
        /// slot 2 against _prices[0]; order has six entries. A material changes only when that
        /// slot's affordability flips, as tracked in _available.
        /// </summary>
        public void UpdatePrice()
        {
            Init();
            var order = new[] {4, 5, 0, 1, 2, 3};
            for (var i = 0; i < _towers.Length; i++)
            {
                var price = _prices[order[i]];
                var canBuy = _gameControl.CanBuy(price);
                if (canBuy && !_available[i])
                {
                    _available[i] = true;
                    SetTowerMaterial(_towers[i].transform, _buyMaterial);
                }
                else if (!canBuy && _available[i])
                {
                    _available[i] = false;
                    SetTowerMaterial(_towers[i].transform, _cantBuyMaterial);
                }
            }
        }

        /// <summary>
        /// Walks the whole child hierarchy, setting the material on every object that has a
        /// Renderer and skipping those that don't.
        /// </summary>
        private void SetTowerMaterial(Transform tower, Material material)
        {
            var comp = tower.GetComponent<Renderer>();
            if (comp != null)
            {
                comp.material = material;
            }

            foreach (Transform child in tower)
            {
                SetTowerMaterial(child, material);
            }
        }

        public int GetPrice()
        {
            return _prices[_index];
        }

        public void Reset()
        {
            UpdatePrice();
        }

        public void SetIndex(int index)
        {
            _index = index;
        }
    }
}

/*
 * Runs one match. It keeps the clock and credits, and derives enemy speed, life, spawn interval
 * and profit from elapsed time scaled by difficulty multipliers. Difficulty, map seed and campaign
 * flag arrive on a GameInfo object from the menu scene, which GetSeed reads and then destroys.
 * Pause state and game speed are static, so other scripts read them through IsPaused, GameSpeed
 * and deltaTime. EnemyDied counts deaths and, in campaign mode, calls GameOver once the campaign
 * total is reached. GameOver then saves stars or shows the records table.
 */
using System;
using System.Collections;
using System.Linq;
using TowerDefense.Menus;
using UnityEngine;
using UnityEngine.UI;

namespace TowerDefense.Controllers
{
    public class GameController : MonoBehaviour
    {
        private const int StartCredits = 500;

        /// <summary>
        /// Map seed used when no GameInfo is present; GetSeed overwrites it with the GameInfo map
        /// number.
        /// </summary>
        private int _seed = 7;
        private int _credits;
        private float _time;
        [SerializeField]
        private BaseController _base;

        [SerializeField]
        private Text _creditsText;
        [SerializeField]
        private Text _timeText;
        [SerializeField]
        private Text _mapNumText;
        [SerializeField]
        private TowerMenu _menu;
        [SerializeField]
        private UpgradeSellMenu _sellMenu;
        [SerializeField]
        private bool _randomSeed;
        [SerializeField]
        private GameOverController _gameOver;
        [SerializeField]
        private CampaignOverController _campaignOver;
        [SerializeField]
        private GameObject _pauseMenu;

        /// <summary>
        /// Index into the four difficulty names, from 0 (EASY) to 3 (VERY HARD). Each multiplier
        /// getter refreshes it from GameInfo while one exists.
        /// </summary>
        private int _difficulty;

        /// <summary>
        /// Static, so the value outlives this object across scene loads; Reset sets it back to
        /// unpaused.
        /// </summary>
        private static bool _paused;

        private static float _gameSpeed = 1;

        public static float GameSpeed
        {
            get { return _gameSpeed; }
            // Pushes the new speed into every particle system and audio source found at this
            // moment. Particles created later rely on ParticleTimeController to follow it.
            set
            {
                _gameSpeed = value;

                foreach (ParticleSystem particleSystem in FindObjectsOfType<ParticleSystem>())
                {
                    ParticleSystem.MainModule main = particleSystem.main;
                    main.simulationSpeed = _gameSpeed;
                }

                foreach (AudioSource source in FindObjectsOfType<AudioSource>())
                {
                    // No musics allowed
                    if (source.loop) continue;

                    // Looping sources count as music and keep their pitch; other sources follow
                    // speed, so at speed 0.5 an effect plays at half pitch.
                    source.pitch = _gameSpeed;
                }
            }
        }

        public static bool IsPaused()
        {
            return _paused;
        }

        /// <summary>
        /// Frame time scaled by game speed, so anything advanced with it stops while speed is 0. At
        /// 60 fps and speed 0.5 it is about 0.0083 s.
        /// </summary>
        public static float deltaTime { get { return Time.deltaTime * GameSpeed; } }
        /// <summary>
        /// SmoothDamp velocity carried from frame to frame by FadeGameSpeedRoutine.
        /// </summary>
        private float _gameSpeedVelocity;

        private bool _campaign;
        private int _enemiesKilled;

        /// <summary>
        /// Starts a fresh match, then removes the menu music object that survived from the menu
        /// scene.
        /// </summary>
        private void Start()
        {
            Reset();
            Audio.MenuTrack track = FindObjectOfType<Audio.MenuTrack>();
            if (track != null) Destroy(track.gameObject);
        }

        private bool _gameEnded;

        /// <summary>
        /// After GameOver the clock and labels stop, so the final time stays on screen.
        /// </summary>
        private void Update()
        {
            if(_gameEnded) return;
            _time += deltaTime;

            if (_timeText != null) _timeText.text = "TIME\n" + FormatTime(_time);

            if (_creditsText != null) _creditsText.text = "CREDITS\n" + _credits;
        }

        public float GetTime()
        {
            return _time;
        }

        /// <summary>
        /// Consumes the GameInfo handed over by the menu: it copies difficulty, map number and
        /// campaign flag, logs the choice and destroys the object. Later calls return the stored
        /// seed. Difficulty is copied before SetSeed because the label indexes the names by it.
        /// </summary>
        public int GetSeed()
        {
            GameInfo info = FindObjectOfType<GameInfo>();

            if (info != null)
            {
                _difficulty = info.GetDifficulty();
                int seed = info.GetMapNum();
                _campaign = info.IsCampaign();
                SetSeed(seed);

                LogEvent("Game", "Select Map", "Seed " + seed, seed);
                Destroy(info.gameObject);
            }

            return _seed;
        }

        public void SetSeed(int seed)
        {
            _seed = seed;

            string[] difficultyNames = { "EASY", "MEDIUM", "HARD", "VERY HARD" };

            // Seeds of 1000000000 and above mark campaign levels. The label then shows the level
            // and the percent of Constants.Campaign.TotalEnemies that have died. For example, seed
            // 1000000003 with 50 of 200 dead shows LEVEL 3 and 25%. GameOver stores stars under
            // seed minus 1000000001, one less than the level shown here.
            if (seed < 1000000000)
                _mapNumText.text = "MAP " + _seed + " : " + difficultyNames[_difficulty];
            else
            {
                int stage = seed - 1000000000;
                float percent = _enemiesKilled * 100f / Constants.Campaign.TotalEnemies;

                _mapNumText.text = "LEVEL " + stage + " : " + difficultyNames[_difficulty] + " : " + percent.ToString("0") + "%";
            }
        }

        /// <summary>
        /// Splits seconds into hh:mm:ss. For example, 3725.4 gives 01:02:05. Hours do not wrap, so
        /// a run longer than 99 hours shows three digits.
        /// </summary>
        public static string FormatTime(float time)
        {
            float seconds = Mathf.Floor(time % 60);
            float minutes = Mathf.Floor((time / 60) % 60);
            float hours = Mathf.Floor(time / 3600);

            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        /// <summary>
        /// Restores a fresh match: base, clock, 500 credits, tower menu, speed 1 and unpaused. It
        /// writes _gameSpeed directly, bypassing the GameSpeed setter, so particles and audio are
        /// not retuned here.
        /// </summary>
        public void Reset()
        {
            _base.Reset();
            _time = 0;
            _credits = StartCredits;
            _menu.Reset();
            _gameSpeed = 1;
            _paused = false;
        }

        public bool CanBuy(int amount)
        {
            return amount <= _credits;
        }

        /// <summary>
        /// Scales the reward by GetProfit, which grows with time. A negative product becomes 0 and
        /// fractions are truncated, so 5 credits at profit 1.3 add 6.
        /// </summary>
        public void Earn(int amount)
        {
            _credits += (int)Mathf.Max(0, amount * GetProfit());

            _menu.UpdatePrice();
            _sellMenu.UpdatePrice();
        }

        /// <summary>
        /// Negative amounts are clamped to 0, so Spend never adds credits. It does not check the
        /// balance; CanBuy is the separate check.
        /// </summary>
        public void Spend(int amount)
        {
            _credits -= Mathf.Max(0, amount);

            _menu.UpdatePrice();
            _sellMenu.UpdatePrice();
        }

        #region Enemy Params

        /// <summary>
        /// Adds (time × speed multiplier) raised to the power 1.5 to 0.5, so speed grows faster
        /// than linearly from 0.5 at time 0.
        /// </summary>
        public float GetEnemySpeed()
        {
            return .5f + Mathf.Pow(_time * GetEnemySpeedMultiplier(), 1.5f);
        }

        /// <summary>
        /// Returns 4 divided by enemy speed: 8 at time 0, shrinking as enemies speed up.
        /// </summary>
        public float GetEmitterFrequency()
        {
            return 4f / GetEnemySpeed();
        }

        public float GetEnemyLife()
        {
            return .5f + _time * Constants.TimeScale.EnemyLife;
        }

        /// <summary>
        /// Grows linearly from 1 with time, at a rate scaled by the difficulty profit multiplier.
        /// </summary>
        public float GetProfit()
        {
            return 1f + _time * Constants.TimeScale.Profit * GetProfitMultiplier();
        }
        #endregion

        /// <summary>
        /// Sends to the Google Analytics singleton if one exists. Otherwise it prints the fields
        /// joined by dashes, e.g. "GA | Game - Select Map - Seed 42 - 42".
        /// </summary>
        public void LogEvent(string category, string action, string label, long value)
        {
            if (GoogleAnalyticsV4.instance != null)
                GoogleAnalyticsV4.instance.LogEvent(category, action, label, value);
            else
                Debug.Log("GA | " + String.Join(" - ", category, action, label, value.ToString()));
        }

        /// <summary>
        /// Re-reads difficulty from a GameInfo still in the scene, so this works before GetSeed
        /// consumes it. Difficulty 3, and any value not listed, fall through to 1.
        /// </summary>
        public float GetPriceMultiplier()
        {
            GameInfo info = FindObjectOfType<GameInfo>();

            if (info != null)
                _difficulty = info.GetDifficulty();

            switch (_difficulty)
            {
                case 0: return 0.35f;
                case 1: return 0.5f;
                case 2: return 0.75f;
            }

            return 1f;
        }

        /// <summary>
        /// Easy doubles profit and medium gives 1.5; hard and very hard earn the base rate.
        /// </summary>
        public float GetProfitMultiplier()
        {
            GameInfo info = FindObjectOfType<GameInfo>();

            if (info != null)
                _difficulty = info.GetDifficulty();

            switch (_difficulty)
            {
                case 0: return 2f;
                case 1: return 1.5f;
            }

            return 1f;
        }

        /// <summary>
        /// Easy and medium reduce base damage; other difficulties take full damage.
        /// </summary>
        public float GetBaseDamageMultiplier()
        {
            GameInfo info = FindObjectOfType<GameInfo>();

            if (info != null)
                _difficulty = info.GetDifficulty();

            switch (_difficulty)
            {
                case 0: return 0.35f;
                case 1: return 0.6f;
            }

            return 1f;
        }

        /// <summary>
        /// The default of 1.5 applies to very hard and any unlisted value. The result is scaled by
        /// Constants.TimeScale.EnemySpeed.
        /// </summary>
        public float GetEnemySpeedMultiplier()
        {
            GameInfo info = FindObjectOfType<GameInfo>();

            if (info != null)
                _difficulty = info.GetDifficulty();

            float speed = 1.5f;

            switch (_difficulty)
            {
                case 0: speed = 0.35f; break;
                case 1: speed = 0.6f; break;
                case 2: speed = 1f; break;
            }

            return speed * Constants.TimeScale.EnemySpeed;
        }

        /// <summary>
        /// Unpauses first, which starts a fade back to speed 1. It must do this before setting
        /// _gameEnded, because TogglePause does nothing once the game has ended. _gameEnded also
        /// freezes Update. The logged value is survival time in milliseconds.
        /// </summary>
        public void GameOver()
        {
            if (_paused)
                TogglePause();

            _gameEnded = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            FindObjectOfType<CameraController>().SetInteractive(false);
            string[] difficultyNames = { "EASY", "MEDIUM", "HARD", "VERY HARD" };

            LogEvent("Game", "Game Over", "Seed " + _seed + " : " + difficultyNames[_difficulty], (long)(_time * 1000));

            if (_campaign)
            {
                float life = _base.GetLife();
                // Stars depend on base life: 1 or more gives 3, 0.8 up to 1 gives 2, and above 0
                // gives 1. Otherwise no stars are saved.
                int stage = _seed - 1000000001;

                if (life >= 1) StarsController.SaveStars(stage, 3);
                else if (life >= 0.8f) StarsController.SaveStars(stage, 2);
                else if (life > 0) StarsController.SaveStars(stage, 1);
                _campaignOver.gameObject.SetActive(true);
            }
            else
            {
                // Shows the records table; LoadRecords merges this run's time into the stored
                // records.
                _gameOver.gameObject.SetActive(true);
                _gameOver.LoadRecords(_seed, _time, _difficulty);
            }
        }

        public int GetDifficulty()
        {
            return _difficulty;
        }

        /// <summary>
        /// Coroutine is started by name so StopCoroutine by name can cancel a running fade before
        /// the new one begins.
        /// </summary>
        public void FadeGameSpeedTo(float f)
        {
            StopCoroutine("FadeGameSpeedRoutine");
            StartCoroutine("FadeGameSpeedRoutine", f);
        }

        /// <summary>
        /// Eases speed toward the target once per frame with 0.25 s smoothing, then snaps when
        /// within 0.01. SmoothDamp uses unscaled Time.deltaTime, so a fade to 0 still finishes.
        /// </summary>
        IEnumerator FadeGameSpeedRoutine(float speed)
        {
            while (Math.Abs(_gameSpeed - speed) > .01f)
            {
                GameSpeed = Mathf.SmoothDamp(GameSpeed, speed, ref _gameSpeedVelocity, .25f);
                yield return new WaitForEndOfFrame();
            }

            GameSpeed = speed;
        }

        /// <summary>
        /// Pausing fades speed to 0, shows and frees the cursor, and opens the pause menu. Resuming
        /// fades back to 1 and locks the cursor.
        /// </summary>
        public void TogglePause()
        {
            if (_gameEnded) return;

            _paused = !_paused;

            FadeGameSpeedTo(_paused ? 0 : 1);

            Cursor.visible = _paused;
            Cursor.lockState = _paused ? CursorLockMode.None : CursorLockMode.Locked;

            _pauseMenu.SetActive(_paused);
        }

        private void OnDestroy()
        {
            StopCoroutine("FadeGameSpeedRoutine");
        }

        /// <summary>
        /// Outside campaign mode spawning is unlimited. In campaign mode it stops once
        /// Constants.Campaign.TotalEnemies have been emitted.
        /// </summary>
        public bool CanSpawn(int totalEnemiesEmitted)
        {
            if (!_campaign) return true;

            return totalEnemiesEmitted < Constants.Campaign.TotalEnemies;
        }

        /// <summary>
        /// Every death counts toward the campaign total, killed or not; only kills pay 5 credits
        /// scaled by profit. SetSeed refreshes the percent shown in the label.
        /// </summary>
        public void EnemyDied(bool killed)
        {
            if (killed) Earn(5);

            _enemiesKilled++;
            SetSeed(_seed);
            
            if (_campaign && _enemiesKilled >= Constants.Campaign.TotalEnemies)
                GameOver();
        }
    }
}

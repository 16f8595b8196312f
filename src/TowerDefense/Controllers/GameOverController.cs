/*
 * Shows the game-over records table. LoadRecords merges the finished run into records kept in
 * PlayerPrefs under "Records", rewrites them with the longest time first, and then lists the
 * current seed's records. LoadOverall lists all stored records. Entries are "seed,time,difficulty"
 * joined by ";", with time written in invariant culture. _item is a template row that is cloned
 * for each entry.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TowerDefense.Controllers
{
    public class GameOverController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _item;
        [SerializeField]
        private GameObject _content;
        [SerializeField]
        private ScrollRect _scroll;

        /// <summary>
        /// Seed of the run just shown; LoadCurrentSeed filters by it and PlayAgain replays it.
        /// </summary>
        private int _currentSeed;
        private GameController _gameController;

        private void Start()
        {
            _gameController = FindObjectOfType<GameController>();
        }

        internal class Record
        {
            public int seed, difficulty;
            public float time;

            public Record(int seed, float time, int difficulty)
            {
                this.seed = seed;
                this.time = time;
                this.difficulty = difficulty;
            }
        }

        /// <summary>
        /// The new run is added first, then the stored entries. Entries with only two fields get
        /// difficulty 0, so after this rewrite every entry has the three fields that LoadOverall
        /// and LoadCurrentSeed read.
        /// </summary>
        public void LoadRecords(int seed, float time, int difficulty)
        {
            Clear();
            _currentSeed = seed;
            string snapshot = PlayerPrefs.GetString("Records");

            List<Record> records = new List<Record>();
            records.Add(new Record(seed, time, difficulty));

            if (!string.IsNullOrEmpty(snapshot))
            {
                foreach (string record in snapshot.Split(';'))
                {
                    string[] parts = record.Split(',');
                    int recordSeed = int.Parse(parts[0]);
                    float recordTime = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    if (parts.Length > 2)
                    {
                        int recordDifficulty = int.Parse(parts[2]);
                        records.Add(new Record(recordSeed, recordTime, recordDifficulty));
                    }
                    else
                    {
                        records.Add(new Record(recordSeed, recordTime, 0));
                    }
                }
            }

            int j = 0;
            string[] newRecords = new string[records.Count];
            // Sorting on negative time puts the longest survival first, so times 120, 300 and 45
            // are saved as 300, 120, 45. OrderBy is stable, so on equal times the new run stays
            // ahead.
            foreach (Record record in records.OrderBy(record => -record.time))
            {
                newRecords[j] = record.seed + "," + record.time.ToString(CultureInfo.InvariantCulture) + "," + record.difficulty;
                j++;
            }

            // Nothing trims the list, so it grows by one entry per finished game.
            PlayerPrefs.SetString("Records", string.Join(";", newRecords));
            PlayerPrefs.Save();

            LoadCurrentSeed();
        }

        public void LoadOverall()
        {
            Clear();
            string snapshot = PlayerPrefs.GetString("Records");

            if (!string.IsNullOrEmpty(snapshot))
            {
                foreach (string record in snapshot.Split(';'))
                {
                    string[] parts = record.Split(',');
                    int recordSeed = int.Parse(parts[0]);
                    float recordTime = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    int recordDifficulty = int.Parse(parts[2]);
                    CreateItem(recordSeed, recordTime, recordDifficulty);
                }
            }

            // Keeps the template hidden; only clones are shown, each activated in CreateItem.
            _item.SetActive(false);
            // 1 scrolls to the top, where the longest times are.
            _scroll.verticalNormalizedPosition = 1;
        }

        public void LoadCurrentSeed()
        {
            Clear();
            string snapshot = PlayerPrefs.GetString("Records");

            if (!string.IsNullOrEmpty(snapshot))
            {
                foreach (string record in snapshot.Split(';'))
                {
                    string[] parts = record.Split(',');
                    int recordSeed = int.Parse(parts[0]);

                    if (_currentSeed == recordSeed)
                    {
                        float recordTime = float.Parse(parts[1], CultureInfo.InvariantCulture);
                        int recordDifficulty = int.Parse(parts[2]);
                        CreateItem(recordSeed, recordTime, recordDifficulty);
                    }
                }
            }

            _item.SetActive(false);
            _scroll.verticalNormalizedPosition = 1;
        }

        /// <summary>
        /// Clones the template row and fills its labels, e.g. "42 : HARD" and the formatted time.
        /// </summary>
        private void CreateItem(int seed, float time, int difficulty = 0)
        {
            GameObject go = Instantiate(_item);
            // Setting parent this way keeps world placement, so local position, scale and rotation
            // are reset right after to sit the row inside the content.
            go.transform.parent = _content.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;

            GameOverItem itemController = go.GetComponent<GameOverItem>();
            string[] difficultyNames = { "EASY", "MEDIUM", "HARD", "VERY HARD" };
            itemController.GetMap().text = seed.ToString("0") + " : " + difficultyNames[difficulty];
            itemController.GetTime().text = GameController.FormatTime(time);

            go.SetActive(true);
        }

        /// <summary>
        /// Removes only active children, leaving inactive ones in place. Destroy takes effect at
        /// the end of the frame.
        /// </summary>
        private void Clear()
        {
            foreach (Transform t in _content.transform)
            {
                if (t.gameObject.activeSelf)
                    Destroy(t.gameObject);
            }
        }

        public void BackToMenu()
        {
            SceneManager.LoadScene("Splash");
        }

        /// <summary>
        /// New GameInfo keeps the campaign flag false, so its Start loads the Game scene with the
        /// last difficulty and seed.
        /// </summary>
        public void PlayAgain()
        {
            GameInfo info = new GameObject().AddComponent<GameInfo>();
            info.SetDifficulty(_gameController.GetDifficulty());
            info.SetSeed(_currentSeed);
        }
    }
}

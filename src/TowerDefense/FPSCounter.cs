/*
 * Shows the frame rate in the Text on the same object, averaged over the last 30 frame times kept
 * in a ring buffer.
 */
using TowerDefense.Controllers;
using UnityEngine;
using UnityEngine.UI;


namespace TowerDefense
{
    public class FPSCounter : MonoBehaviour
    {
        private Text _text;
        private float[] _deltas;
        private int _index;
        //-------------
        private void Start()
        {
            _text = GetComponent<Text>();
            _deltas = new float[30];
        }
        //------------
        private void Update()
        {
            float sum = 0;
            foreach (var delta in _deltas)
                sum += delta;
            // Thirty samples summing to 0.5 s show 60. The value shown leaves out the current
            // frame and reads high while some slots are still zero.
            _text.text = (_deltas.Length / sum).ToString("0");
            _deltas[_index] = Time.deltaTime;
            _index = (_index + 1) % _deltas.Length;
        }
        //---------
    }
}

using UnityEngine;

namespace TowerDefense.Audio
{
    /// <summary>
    /// Plays a clip once in 3D on an object of its own, which removes itself when the clip has
    /// played. The clip follows the game speed like other one-shot sounds, so a pause holds it.
    /// </summary>
    public class AudioPlayer : MonoBehaviour
    {
        private AudioSource _source;

        public static void Create(AudioClip clip, Transform transform, Transform parent)
        {
            GameObject player = new GameObject("AudioPlayer");
            player.transform.position = transform.position;
            player.transform.parent = parent;

            AudioSource source = player.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = Constants.SoundVolume.Default;
            source.spatialBlend = 1f;
            source.loop = false;
            source.Play();

            player.AddComponent<AudioPlayer>();
        }

        private void Start()
        {
            _source = GetComponent<AudioSource>();
        }

        private void Update()
        {
            if (!_source.isPlaying)
                Destroy(gameObject);
        }
    }
}

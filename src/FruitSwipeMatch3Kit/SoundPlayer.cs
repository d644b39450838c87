namespace FruitSwipeMatch3Kit
{
    using UnityEngine;

    public static class SoundPlayer
    {
        /// <summary>
        /// Plays the named sound. There are no clips here, so it is written to the log.
        /// </summary>
        public static void PlaySoundFx(string soundName)
        {
            Debug.Log("PlaySoundFx " + soundName);
        }
    }
}

/*
 * Names an ambient sound and plays it by passing itself to SoundController.PlayAmbient; DEFAULT is
 * a shared instance named "default".
 */
namespace scene.audio {
    public class AmbientSound : IPlayableAudio
    {
        public readonly string name;

        public AmbientSound(string name)
        {
            this.name = name;
        }

        public static readonly AmbientSound DEFAULT = new AmbientSound("default");

        // allow to play the song
        public void Play()
        {
            SoundController.PlayAmbient(this);
        }
    }
}

/*
 * Names a music track and plays it by passing itself to SoundController.PlayMusic; DEFAULT and
 * BATTLE are shared instances with those names.
 */
namespace scene.audio {
    public class MusicTrack : IPlayableAudio
    {
        public readonly string name;

        public MusicTrack(string name)
        {
            this.name = name;
        }

        public static readonly MusicTrack DEFAULT = new MusicTrack("default");
        public static readonly MusicTrack BATTLE = new MusicTrack("battle");

        // allow to play the song
        public void Play()
        {
            SoundController.PlayMusic(this);
        }
    }
}

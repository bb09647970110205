/*
 * Plays bundled audio assets for shared code through one reused Android MediaPlayer; each request
 * prepares asynchronously, and the Prepared handler registered in the constructor starts playback.
 */
using Android.App;
using QuizApp.Services;

using AndroidAudio = Android.Media;

[assembly: Xamarin.Forms.Dependency(typeof(QuizApp.Droid.Services.AudioPlayer))]
namespace QuizApp.Droid.Services
{
    public class AudioPlayer : IAudioPlayer
    {
        readonly AndroidAudio.MediaPlayer _player = new AndroidAudio.MediaPlayer();

        public AudioPlayer()
        {
            _player.Prepared += (s, e) => {
                _player.Start();
            };
        }

        public void PlayAudioFile(string fileName)
        {
            // Reset returns the player to idle, which SetDataSource requires, interrupting any
            // clip still playing.
            _player.Reset();
            var afd = Application.Context.Assets.OpenFd(fileName);
            _player.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
            // The player keeps its own copy of the descriptor, so this one is closed at once.
            afd.Close();
            _player.PrepareAsync();
        }
    }
}

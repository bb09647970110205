/*
 * Abstraction for playing an audio file given its name.
 */
namespace QuizApp.Services
{
    public interface IAudioPlayer
    {
        void PlayAudioFile(string fileName);
    }
}

/*
 * Plays a sound file with optional looping, stops it and reports its state.
 */
namespace Bradelin.Mobile.Core.Services.Media
{
    public interface IAudioService
    {
        void PlayAudioFile(string fileName, int numberOfLoops = 0);
        void Stop();
        bool IsRunning();
        string LastUsedSoundFile();
    }
}

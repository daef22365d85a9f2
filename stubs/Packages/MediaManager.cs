// Stand-in for Plugin.MediaManager: the phone's audio player. It opens a part's streaming address,
// knows its length from the WAV file, moves its position while playing, seeks, pauses, stops and
// raises MediaItemFinished at the end.
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using MediaManager.Media;
using MediaManager.Playback;
using Xamarin.Forms;

namespace MediaManager.Playback
{
    public enum MediaPlayerState
    {
        Stopped,
        Loading,
        Playing,
        Paused
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(MediaPlayerState state)
        {
            State = state;
        }

        public MediaPlayerState State { get; }
    }
}

namespace MediaManager.Media
{
    public class MediaItemEventArgs : EventArgs
    {
        public MediaItemEventArgs(string mediaUri)
        {
            MediaUri = mediaUri;
        }

        public string MediaUri { get; }
    }
}

namespace MediaManager
{
    public static class CrossMediaManager
    {
        public static MediaPlayer Current { get; } = new MediaPlayer();
    }

    public class MediaPlayer
    {
        static readonly HttpClient client = new HttpClient();

        readonly Stopwatch clock = new Stopwatch();
        TimeSpan startPosition;
        string mediaUri;
        int generation;

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public event EventHandler<MediaItemEventArgs> MediaItemFinished;

        public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;

        public TimeSpan Duration { get; private set; }

        public TimeSpan Position
        {
            get
            {
                var position = startPosition + clock.Elapsed;
                return position > Duration ? Duration : position;
            }
        }

        public bool IsPrepared()
        {
            return mediaUri != null && State != MediaPlayerState.Stopped && State != MediaPlayerState.Loading;
        }

        public async Task Play(string uri)
        {
            var current = ++generation;
            clock.Reset();
            startPosition = TimeSpan.Zero;
            mediaUri = uri;
            SetState(MediaPlayerState.Loading);
            // The stub downloads the whole file before it plays and reads its length only from
            // WAV. Any other format throws. Plugin.MediaManager streams such files through the
            // device's native player.
            var wav = await client.GetByteArrayAsync(uri);
            if (current != generation)
                return;
            Duration = WavLength(wav);
            await Play();
        }

        public Task Play()
        {
            if (mediaUri == null || State == MediaPlayerState.Playing)
                return Task.CompletedTask;
            if (Position >= Duration)
                startPosition = TimeSpan.Zero;
            clock.Start();
            SetState(MediaPlayerState.Playing);
            var current = generation;
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                if (current != generation || State != MediaPlayerState.Playing)
                    return false;
                if (Position < Duration)
                    return true;
                clock.Reset();
                startPosition = Duration;
                SetState(MediaPlayerState.Stopped);
                MediaItemFinished?.Invoke(this, new MediaItemEventArgs(mediaUri));
                return false;
            });
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            startPosition = Position;
            clock.Reset();
            SetState(MediaPlayerState.Paused);
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            generation++;
            clock.Reset();
            SetState(MediaPlayerState.Stopped);
            return Task.CompletedTask;
        }

        public Task SeekTo(TimeSpan position)
        {
            startPosition = position > Duration ? Duration : position;
            if (clock.IsRunning)
                clock.Restart();
            return Task.CompletedTask;
        }

        void SetState(MediaPlayerState state)
        {
            if (State == state)
                return;
            State = state;
            StateChanged?.Invoke(this, new StateChangedEventArgs(state));
        }

        /// <summary>
        /// The length of a RIFF WAVE file: its data chunk's size over the format's bytes a second.
        /// </summary>
        static TimeSpan WavLength(byte[] wav)
        {
            int byteRate = 0;
            for (var offset = 12; offset + 8 <= wav.Length;)
            {
                var id = System.Text.Encoding.ASCII.GetString(wav, offset, 4);
                var size = BitConverter.ToInt32(wav, offset + 4);
                if (id == "fmt ")
                    byteRate = BitConverter.ToInt32(wav, offset + 16);
                else if (id == "data" && byteRate > 0)
                    return TimeSpan.FromSeconds((double)Math.Min(size, wav.Length - offset - 8) / byteRate);
                offset += 8 + size + (size % 2);
            }
            throw new InvalidOperationException("Not a WAVE file");
        }
    }
}

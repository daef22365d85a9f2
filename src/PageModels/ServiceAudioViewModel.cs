/*
 * Plays the audio parts of one service through the shared CrossMediaManager player.
 * InitializeAsync takes a service id, loads the service's display text and its parts, selects the
 * part with the lowest ServicePart and starts it, while a timer copies the player's duration and
 * position into the bound slider properties. The slider drag commands toggle IsScrubbing, which
 * pauses those timer updates and turns slider changes into seeks. Play and pause swap which button
 * shows, and Dispose or the page leaving the navigation stack detaches the player handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MimeTor.Models;
using MimeTor.PageModels.Base;
using MimeTor.Services;
using MediaManager;
using Xamarin.Forms;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MimeTor.PageModels
{
    public class ServiceAudioViewModel : PageModelBase, INotifyPropertyChanged, IDisposable
    {
        //
        // Page Bound Properties
        //
        private int _serviceId;

        public int ServiceId
        {
            get { return _serviceId; }
            set { SetProperty(ref _serviceId, value); }
        }

        private String _serviceDate;
        public String ServiceDate
        {
            get { return _serviceDate; }
            set { SetProperty(ref _serviceDate, value); }
        }

        private String _serviceLocation;
        public String ServiceLocation
        {
            get { return _serviceLocation; }
            set { SetProperty(ref _serviceLocation, value); }
        }

        private String _serviceTitle;
        public String ServiceTitle
        {
            get { return _serviceTitle; }
            set { SetProperty(ref _serviceTitle, value); }
        }

        private TimeSpan _duration;
        public TimeSpan Duration
        {
            get { return _duration; }
            set { SetProperty(ref _duration, value); }
        }

        private TimeSpan _position;
        public TimeSpan Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value); }
        }

        private double _positionSeconds = 100;
        /// <summary>
        /// Every set goes through PositionChanged, which seeks only while IsScrubbing is true; the
        /// timer sets it only when IsScrubbing is false, so its updates never seek.
        /// </summary>
        public double PositionSeconds
        {
            get { return _positionSeconds; }
            set {
                SetProperty(ref _positionSeconds, value);
                PositionChanged();
            }
        }

        /// <summary>
        /// Slider upper bound in seconds; replaced by the track duration once the player reports
        /// one above zero.
        /// </summary>
        private double _maximum = 100;
        public double Maximum
        {
            get { return _maximum; }
            set { SetProperty(ref _maximum, value); }
        }


        private bool _isPlayButtonVisible = true;
        public bool IsPlayButtonVisible
        {
            get { return _isPlayButtonVisible; }
            set { SetProperty(ref _isPlayButtonVisible, value); }
        }

        private bool _isPauseButtonVisible;
        public bool IsPauseButtonVisible
        {
            get { return _isPauseButtonVisible; }
            set { SetProperty(ref _isPauseButtonVisible, value); }
        }

        private ObservableCollection<TabernacleAudio> _audioPlaylist;
        public ObservableCollection<TabernacleAudio> AudioPlayList
        {
            get { return _audioPlaylist; }
            set { SetProperty(ref _audioPlaylist, value); }
        }

        private TabernacleAudio _selectedPlaylistItem;
        /// <summary>
        /// The part loaded in the player; PlayAudio compares a chosen part against it to decide
        /// whether to stop and rewind first.
        /// </summary>
        public TabernacleAudio SelectedPlaylistItem
        {
            get { return _selectedPlaylistItem; }
            set { SetProperty(ref _selectedPlaylistItem, value); }
        }

        //
        // Page Command Bindings
        //
        private ICommand _selectPlaylistItemCommand;
        public ICommand SelectPlaylistItemCommand
        {
            get { return _selectPlaylistItemCommand; }
            set { SetProperty(ref _selectPlaylistItemCommand, value); }
        }

        private ICommand _playAudioCommand;
        public ICommand PlayAudioCommand
        {
            get { return _playAudioCommand; }
            set { SetProperty(ref _playAudioCommand, value); }
        }

        private ICommand _pauseAudioCommand;
        public ICommand PauseAudioCommand
        {
            get { return _pauseAudioCommand; }
            set { SetProperty(ref _pauseAudioCommand, value); }
        }

        private ICommand _sliderDragStartedCommand;
        public ICommand SliderDragStartedCommand
        {
            get { return _sliderDragStartedCommand; }
            set { SetProperty(ref _sliderDragStartedCommand, value); }
        }

        private ICommand _sliderDragCompletedCommand;
        public ICommand SliderDragCompletedCommand
        {
            get { return _sliderDragCompletedCommand; }
            set { SetProperty(ref _sliderDragCompletedCommand, value); }
        }


        //
        // Local variables
        //
        bool IsScrubbing = false;

        /// <summary>
        /// Services
        /// </summary>
        private readonly IChurchServiceProvider _churchServiceProvider;
        private readonly ITabernacleAudioService _tabernacleAudioService;


        //
        // Constructor
        //
        public ServiceAudioViewModel(IChurchServiceProvider churchServiceProvider, ITabernacleAudioService tabernacleAudioService)
        {
            // Services
            this._churchServiceProvider = churchServiceProvider;
            this._tabernacleAudioService = tabernacleAudioService;

            // Page Command Bindings
            SelectPlaylistItemCommand = new Command(SelectPlaylistItem);
            PlayAudioCommand = new Command(PlayAudio);
            PauseAudioCommand = new Command(PauseAudio);
            SliderDragStartedCommand = new Command(SliderDragStarted);
            SliderDragCompletedCommand = new Command(SliderDragCompleted);
        }

        public override Task InitializeAsync(object navigationData)
        {
            if (navigationData != null)
            {
                // The id arrives boxed as an int, as ServiceLetterPageModel.OpenAudioPlayer sends
                // it; a null payload starts neither loading nor the polling timer.
                ServiceId = (int)navigationData;
                InitializeAudioPlayer(ServiceId);
            }
            return base.InitializeAsync(navigationData);
        }

        async void InitializeAudioPlayer(int serviceId)
        {
            var player = CrossMediaManager.Current;

			// Polling starts before loading, so it runs even when loading fails below, and it
			// stops only once the page leaves the navigation stack.
			KeepScrubberUpdated(250);

            try
            {
                var svc = await _churchServiceProvider.GetServiceById(serviceId);
                ServiceDate = svc.DisplayDate;
                ServiceLocation = svc.DisplayTime + " at " + svc.Location;
                ServiceTitle = svc.TapeDate + " " + svc.DisplayTitle;

                var list = await _tabernacleAudioService.GetByServiceId(serviceId);
                list.ForEach(a => a.ServiceTapeTitle = svc.TapeTitle);

                // Parts are ordered by ServicePart and the first one is selected. An empty list throws
                // here, and is caught below.
                list = list.OrderBy(i => i.ServicePart).ToList();
                SelectedPlaylistItem = list[0];
                list[0].isSelectedTrack = true;
                AudioPlayList = new ObservableCollection<TabernacleAudio>(list);
                // With no argument, PlayAudio resumes the player if it is already prepared,
                // otherwise streams this first part.
                PlayAudio();
            }
            catch (Exception e)
            {
                // Nothing to play: the play button is hidden, since it would find no part.
                App.Log.Error(e, "Loading the audio of service {0} failed", serviceId);
                IsPlayButtonVisible = false;
                return;
            }

            // Fires when playback state changes
            player.StateChanged += Player_StateChanged;
			player.MediaItemFinished += Player_MediaItemFinished;

        }

        private void Player_StateChanged(object sender, MediaManager.Playback.StateChangedEventArgs args)
        {
        }

        private void Player_MediaItemFinished(object sender, MediaManager.Media.MediaItemEventArgs args)
        {
            IsPlayButtonVisible = true;
            IsPauseButtonVisible = false;
        }

		/// <summary>
		/// Polls the player every interval while the page is on the navigation stack; once it is
		/// gone, the timer ends and the player's handlers are removed.
		/// </summary>
		void KeepScrubberUpdated(int milliseconds = 250)
		{

			var player = CrossMediaManager.Current;
			Device.StartTimer(TimeSpan.FromMilliseconds(milliseconds), () =>
			{
				// The page is found by its BindingContext, which PageModelLocator.CreatePageFor
				// set to this page model; returning false tells Device.StartTimer not to fire
				// again.
				if (!Application.Current.MainPage.Navigation.NavigationStack.Any(p => p.BindingContext == this))
				{
					player.StateChanged -= Player_StateChanged;
					player.MediaItemFinished -= Player_MediaItemFinished;
					return false;
				}
				// During a drag the player position must not overwrite the dragged value;
				// returning true keeps the timer alive.
				if (IsScrubbing)
					return true;
				Duration = player.Duration;
				// A duration of zero leaves the previous Maximum, initially 100, in place.
				if (Duration.TotalSeconds > 0)
				{
					Maximum = Duration.TotalSeconds;
					App.Log.Information("MAXIMUM: " + Maximum.ToString());
				}
				Position = player.Position;
				// At 250 ms this runs about four times a second; IsScrubbing is false here, so the
				// setter's PositionChanged call does not seek.
				PositionSeconds = player.Position.TotalSeconds;
				App.Log.Information("POSITION SECONDS: " + PositionSeconds.ToString());
				return true;
			});
		}

        // This is fired when the user moves the scruber bar
        void PositionChanged()
		{
			if (IsScrubbing)
			{
                var player = CrossMediaManager.Current;
				// Seeks to whole seconds: the cast truncates, so 83.7 seeks to 83 seconds.
				player.SeekTo(new TimeSpan(0, 0, (int)PositionSeconds));
			}
		}


        void SelectPlaylistItem(Object sender)
        {
            PlayAudio(sender);
        }

		void PlayAudio(object sender = null)
		{
			var player = CrossMediaManager.Current;
			var playlistItem = sender as TabernacleAudio;

            IsPlayButtonVisible = false;
            IsPauseButtonVisible = true;

            // A sender not in the list, such as the null from the play button or the initial
            // start, gives -1 and skips the flag update.
            var ind = AudioPlayList.IndexOf(playlistItem);
            if (ind > -1 && ind < AudioPlayList.Count)
            {
                var itemList = new List<TabernacleAudio>(AudioPlayList);
                itemList.ForEach(a => a.isSelectedTrack = false);
                itemList[ind].isSelectedTrack = true;
                // Replacing the collection raises a change for AudioPlayList, so the list is
                // re-bound with the new isSelectedTrack flags.
                AudioPlayList = new ObservableCollection<TabernacleAudio>(itemList);
            }

			if (sender != null)
			{
				// Switching to a different part stops and rewinds first; choosing the current part
				// again just calls Play with its path.
				if(playlistItem != SelectedPlaylistItem)
				{
					player.Stop();
					player.SeekTo(TimeSpan.Zero);
				}

				SelectedPlaylistItem = playlistItem;
				player.Play(SelectedPlaylistItem.FullPath_Streaming);
			}
			else
			{
				// Play button path: resume prepared media, or stream the selected part when
				// nothing is prepared yet.
				if (player.IsPrepared())
					player.Play();
				else
					player.Play(SelectedPlaylistItem.FullPath_Streaming);
			}
		}

		void PauseAudio(object sender = null)
		{
            IsPlayButtonVisible = true;
            IsPauseButtonVisible = false;
            var player = CrossMediaManager.Current;
			player.Pause();
		}

		void SliderDragStarted(object sender)
		{
			// While true, timer updates pause and slider changes seek.
			IsScrubbing = true;
		}

		void SliderDragCompleted(object sender)
		{
			// The next timer tick moves the slider back to the player's position.
			IsScrubbing = false;
		}

        /// <summary>
        /// Stops the shared player and rewinds it, so no audio carries over to other screens, and
        /// removes this page model's handlers from it.
        /// </summary>
        public void Dispose()
		{
			var player = CrossMediaManager.Current;
			player.StateChanged -= Player_StateChanged;
			player.MediaItemFinished -= Player_MediaItemFinished;
			player.Stop();
			player.SeekTo(TimeSpan.Zero);
		}
	}
}

/*
 * Plays a video from a URL in a full-screen popup, rotated to landscape, with an overlay of
 * playback controls. The constructor sets the source and starts playback, and OnAppearing then
 * enters full screen. Both exit paths, the confirmed back button and the back control, leave full
 * screen and rotate to portrait. videoPlayer_UpdateStatus keeps the static EndFilm flag, the
 * play/pause icon, the time label and the loading spinner in step with the player, and
 * playPause_Clicked reads EndFilm to decide whether to reload the video. Tapping toggles the
 * controls, and a five-second timer hides them again.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaBex.DependencyService;
using Rg.Plugins.Popup.Animations;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SydaBex.Controls.FormsVideoLibrary;
using SydaBex.Controls;

namespace SydaBex.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrivePlayerView : PopupPage
    {
        /// <summary>
        /// Holds the timer started by the latest show of the controls, so that ShowHide can stop it
        /// by clearing shouldRun when a tap hides them.
        /// </summary>
        CustomTimer overlayToggle;

        /// <summary>
        /// Kept so playPause_Clicked can reload the source after the end is reached; being static,
        /// it is shared by every instance of this page.
        /// </summary>
        public static string videoUrl;

        /// <summary>
        /// Set by videoPlayer_UpdateStatus when position equals duration to the second, and cleared
        /// again on a Playing or Paused status; static, so shared across instances.
        /// </summary>
        public static bool EndFilm;

        public DrivePlayerView(string url)
        {
            InitializeComponent();

            videoPlayer.Source = VideoSource.FromUri(url);

            videoUrl = url;

            // The spinner runs until videoPlayer_UpdateStatus sees a status other than NotReady,
            // and ShowHide ignores taps while it runs.
            loadingSpinner.IsRunning = true;

            videoPlayer.Play();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            inifullscreen();
        }
        public void inifullscreen()
        {
            Xamarin.Forms.DependencyService.Get<IFullscreenService>().EnterFullscreen();
            Xamarin.Forms.DependencyService.Get<IOrientation>().RotateToLandscape();
        }

        public void exitfullscreen()
        {
            Xamarin.Forms.DependencyService.Get<IFullscreenService>().ExitFullscreen();
            Xamarin.Forms.DependencyService.Get<IOrientation>().RotateToPortrait();
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            // DisplayAlert is awaited but this override must return at once, so the question runs
            // on the main thread while the method returns without waiting for the answer.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert("Atenção!", "Você quer mesmo fechar o vídeo?", "Sim", "Não");
                if (answer)
                {
                    base.OnBackButtonPressed();
                    // Leaves full screen and rotates to portrait, as back_Clicked does.
                    exitfullscreen();
                    // Only a "Sim" answer closes the popup; "Não" leaves the video open and
                    // playing.
                    await PopupNavigation.Instance.PopAsync(true);
                }
            });
            // Returning true marks the back press as handled, so the platform does not close the
            // page itself.
            return true;
        }

        void StatusChange(object sender, EventArgs e)
        {
        }

        void playPause_Clicked(object sender, EventArgs e)
        {
            //true when ended and shows the same thing as when it's paused
            if (EndFilm == true)
            {
                //clean video and restart if clicked after no more video available
                if (videoPlayer.Position.Hours == videoPlayer.Duration.Hours && videoPlayer.Position.Minutes == videoPlayer.Duration.Minutes)
                {
                    // End is detected when hours, minutes and seconds of Position and Duration
                    // match.
                    if (videoPlayer.Position.Seconds == videoPlayer.Duration.Seconds)
                    {
                        // At the exact end the icon is set to play, the source is reloaded from
                        // videoUrl and playback starts again.
                        playPause.Source = "play2.png";

                        //play again
                        videoPlayer.Source = VideoSource.FromUri(videoUrl);
                        videoPlayer.Play();
                    }
                    else
                    {
                        //nothing changes here, just for logic comprehension
                        videoPlayer.Play();
                    }
                }
                else
                {
                    //nothing changes here, just for logic comprehension
                    videoPlayer.Play();
                }
            }
            else
            {
                //in the middle of the video, normal pause and stop
                if (videoPlayer.Status == VideoStatus.Playing)
                {
                    // Any status other than Playing or Paused, such as NotReady, makes this click
                    // do nothing.
                    videoPlayer.Pause();

                }
                else if (videoPlayer.Status == VideoStatus.Paused)
                {
                    videoPlayer.Play();
                }
            }

        }

        //********* FORWARD AND REWIND TIME

        void rewind_Clicked(object sender, EventArgs e)
        {
            Console.WriteLine("LOG: REWIND");
            videoPlayer.Position = videoPlayer.Position.Subtract(new TimeSpan(0, 0, 10));

        }

        void forward_Clicked(object sender, EventArgs e)
        {
            // Both skips move by a fixed ten seconds and are not bounded here by zero or by
            // Duration.
            videoPlayer.Position = videoPlayer.Position + new TimeSpan(0, 0, 10);
        }

        async void back_Clicked(object sender, EventArgs e)
        {
            // The popup is popped before full screen is left, the reverse of the order in
            // OnBackButtonPressed.
            await PopupNavigation.Instance.PopAsync(true);
            exitfullscreen();
        }

        //show and hide media controls
        void ShowHide(object sender, EventArgs e)
        {
            // Taps are ignored while the video is still loading.
            if (loadingSpinner.IsRunning == false)
            {
                // Restores full screen if it has been left, before toggling the controls.
                if (Xamarin.Forms.DependencyService.Get<IFullscreenService>().IsFullscreen() == false)
                {
                    Xamarin.Forms.DependencyService.Get<IFullscreenService>().EnterFullscreen();
                }

                mediaControls.IsVisible = !mediaControls.IsVisible;

                if (mediaControls.IsVisible == true)
                {
                    // Each show starts a new five-second timer whose callback hides the controls.
                    overlayToggle = new CustomTimer(new TimeSpan(0, 0, 5), () =>
                    {
                        mediaControls.IsVisible = false;
                        return false;
                    });
                }
                else
                {
                    //stop the timer!
                    overlayToggle.shouldRun = false;
                }
            }

        }

        bool UpdateTime()
        {
            // Minutes and seconds are not zero-padded and hours are dropped, so 1:03:05 of 1:10:00
            // shows as "3:5/10:0".
            timePosition.Text = string.Format("{0}:{1}/{2}:{3}", videoPlayer.Position.Minutes, videoPlayer.Position.Seconds, videoPlayer.Duration.Minutes, videoPlayer.Duration.Seconds);
            return true;
        }

        /// <summary>
        /// Runs on player status updates; the end check comes first, so at the end the icon is play
        /// whatever the status is.
        /// </summary>
        void videoPlayer_UpdateStatus(object sender, System.EventArgs e)
        {
            //video config
            if (videoPlayer.Position.Hours == videoPlayer.Duration.Hours
                && videoPlayer.Position.Minutes == videoPlayer.Duration.Minutes
                && videoPlayer.Position.Seconds == videoPlayer.Duration.Seconds)
            {
                //end of the video = true
                EndFilm = true;

                //then we can change the pause/play button icon
                playPause.Source = "play2.png";
            }
            else
            {
                //clean pause//play button status for playing and paused movie
                if (videoPlayer.Status == VideoStatus.Playing)
                {
                    EndFilm = false;
                    playPause.Source = "pause.png";
                }
                else if (videoPlayer.Status == VideoStatus.Paused)
                {
                    EndFilm = false;
                    playPause.Source = "play2.png";
                }
            }

            timePosition.Text = string.Format("{0}:{1}/{2}:{3}", videoPlayer.Position.Minutes, videoPlayer.Position.Seconds, videoPlayer.Duration.Minutes, videoPlayer.Duration.Seconds);

            // The spinner stops at the first update whose status is not NotReady and is never
            // restarted here.
            if (!videoPlayer.Status.Equals(VideoStatus.NotReady))
            {
                loadingSpinner.IsRunning = false;
            }

        }
    }
}

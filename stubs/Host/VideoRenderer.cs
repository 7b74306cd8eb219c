// Stand-in for the phone's video renderer: nothing is decoded here. Every video "loads" at once
// and lasts 1 min 30 s; Status follows play and pause requests, and Position runs while playing,
// stops at the end, and stays within the video when the app seeks. A closed player is unloaded.
using System;
using SydaBex.Controls.FormsVideoLibrary;
using Xamarin.Forms;

namespace SydaBex.Host
{
    static class VideoRenderer
    {
        public static readonly TimeSpan Length = TimeSpan.FromSeconds(90);

        static readonly TimeSpan Tick = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// Plays the player's source while shown() holds.
        /// </summary>
        public static void Attach(VideoPlayer player, Func<bool> shown)
        {
            void Load()
            {
                player.Position = TimeSpan.Zero;
                player.Duration = player.Source == null ? TimeSpan.Zero : Length;
                player.Status = player.Source == null ? VideoStatus.NotReady : player.AutoPlay ? VideoStatus.Playing : VideoStatus.Paused;
                Console.WriteLine($"[video] loads {(player.Source as UriVideoSource)?.Uri}");
            }

            player.PlayRequested += (sender, e) =>
            {
                if (player.Status != VideoStatus.NotReady)
                    player.Status = VideoStatus.Playing;
            };
            player.PauseRequested += (sender, e) =>
            {
                if (player.Status != VideoStatus.NotReady)
                    player.Status = VideoStatus.Paused;
            };
            player.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(VideoPlayer.Source))
                    Load();
                if (e.PropertyName == nameof(VideoPlayer.Position) && player.Position < TimeSpan.Zero)
                    player.Position = TimeSpan.Zero;
                if (e.PropertyName == nameof(VideoPlayer.Position) && player.Position > player.Duration)
                    player.Position = player.Duration;
            };
            Load();

            Device.StartTimer(Tick, () =>
            {
                if (!shown())
                {
                    // Closed: the video is unloaded.
                    player.Status = VideoStatus.NotReady;
                    return false;
                }
                if (player.Status == VideoStatus.Playing)
                {
                    player.Position += Tick;
                    if (player.Position >= player.Duration)
                        player.Status = VideoStatus.Paused;
                }
                return true;
            });
        }
    }
}

// Stand-in for the parts of Xamarin.Essentials that need the phone (its served netstandard build
// throws for them): MainThread runs on Xamarin.Forms' main thread, Connectivity reports what the
// platform sets with SetNetworkAccess, and Share prints the request.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// For the platform: the network changed.
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(funcTask);
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[share] {request.Title} | {request.Text}");
            return Task.CompletedTask;
        }
    }
}

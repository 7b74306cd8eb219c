// Stand-in for GoogleCast, which no registry here serves: the receivers are the names in the
// setting GOOGLECAST_RECEIVERS (comma-separated; none when unset), and loading media on one
// prints the receiver, the address and the title.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GoogleCast.Channels;

namespace GoogleCast
{
    public interface IReceiver
    {
        string FriendlyName { get; }
    }

    class Receiver : IReceiver
    {
        public string FriendlyName { get; set; }
    }

    public class DeviceLocator
    {
        public Task<IEnumerable<IReceiver>> FindReceiversAsync()
        {
            var names = Environment.GetEnvironmentVariable("GOOGLECAST_RECEIVERS") ?? "";
            IEnumerable<IReceiver> receivers = names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => new Receiver { FriendlyName = name.Trim() })
                .ToList();
            return Task.FromResult(receivers);
        }
    }

    public class Sender
    {
        internal IReceiver Receiver;

        /// <summary>
        /// Only stores the receiver here, while the GoogleCast Sender opens a network connection to
        /// it.
        /// </summary>
        public Task ConnectAsync(IReceiver receiver)
        {
            Receiver = receiver;
            return Task.CompletedTask;
        }

        public T GetChannel<T>() where T : class => new MediaChannel(this) as T;

        /// <summary>
        /// Starts nothing on the receiver, unlike GoogleCast, which launches the media application
        /// there.
        /// </summary>
        public Task LaunchAsync(IMediaChannel channel)
        {
            if (Receiver == null)
                throw new InvalidOperationException("Not connected.");
            return Task.CompletedTask;
        }
    }
}

namespace GoogleCast.Models.Media
{
    public class GenericMediaMetadata
    {
        public string Title { get; set; }
    }

    public class MediaInformation
    {
        public string ContentId { get; set; }
        public GenericMediaMetadata Metadata { get; set; }
    }
}

namespace GoogleCast.Channels
{
    using GoogleCast.Models.Media;

    public interface IMediaChannel
    {
        Task LoadAsync(MediaInformation media, bool autoPlay = true);
    }

    class MediaChannel : IMediaChannel
    {
        readonly Sender sender;

        public MediaChannel(Sender sender) => this.sender = sender;

        public Task LoadAsync(MediaInformation media, bool autoPlay = true)
        {
            Console.WriteLine($"[cast] {sender.Receiver.FriendlyName} loads {media.ContentId} \"{media.Metadata?.Title}\"");
            return Task.CompletedTask;
        }
    }
}

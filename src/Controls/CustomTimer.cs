using System;
using Xamarin.Forms;

namespace SydaBex.Controls
{
    /// <summary>
    /// A Device timer that can be stopped from outside: once shouldRun is false, the callback no
    /// longer runs and the timer ends.
    /// </summary>
    public class CustomTimer
    {
        public bool shouldRun = true;

        public CustomTimer(TimeSpan interval, Func<bool> callback)
        {
            Device.StartTimer(interval, () => shouldRun && callback());
        }
    }
}

// Stand-in for Acr.UserDialogs, which no registry here serves: each dialog prints one line.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// Returns nothing here, whereas Acr.UserDialogs' Loading gives back an IProgressDialog.
        /// </summary>
        public void Loading(string title, Action onCancel, string cancelText, bool show, MaskType maskType)
        {
            Console.WriteLine($"[loading] {title}");
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            Console.WriteLine($"[loading] {title}");
        }

        public void HideLoading()
        {
            Console.WriteLine("[loading] hidden");
        }

        public void Alert(string message, string title, string okText)
        {
            Console.WriteLine($"[alert] {title} | {message} | {okText}");
        }
    }
}

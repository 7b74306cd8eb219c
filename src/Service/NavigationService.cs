using System;
using Xamarin.Forms;

namespace SydaBex.Service
{
    public class NavigationService
    {
        /// <summary>
        /// Makes a new page of SydaBex.Views with that class name the app's main page.
        /// </summary>
        public void SetMainView(string pageName)
        {
            var pageType = Type.GetType($"SydaBex.Views.{pageName}", true);
            Application.Current.MainPage = (Page)Activator.CreateInstance(pageType);
        }
    }
}

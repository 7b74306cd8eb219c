/*
 * Holds an empty Categories collection and a data service for the summary section; Initialize only
 * sets a once-only flag and loads nothing.
 */
using SydaBex.Models;
using SydaBex.Service;
using MvvmHelpers;

namespace SydaBex.ViewModels
{
    public class ExtraViewModel
    {
        readonly DataService dataService;
        bool _alreadyInitialized;

        public ObservableRangeCollection<Extra> Categories { get; private set; }

        public ExtraViewModel(DataService dataService)
        {
            this.dataService = dataService;
            Categories = new ObservableRangeCollection<Extra>();
        }
        

        /// <summary>
        /// Repeated calls return at once because the flag stays set.
        /// </summary>
        public void Initialize()
        {
            if (_alreadyInitialized)
                return;

            _alreadyInitialized = true;
        }




    }
}

using System;
using GalaSoft.MvvmLight;

namespace Fenberia.Data.Models
{
    /// <summary>
    /// General data passed between dialogs, popups and the language collections.
    /// </summary>
    public class CommonData : ObservableObject
    {
        private string _Name;

        public string Id { get; set; }

        /// <summary>
        /// Raises PropertyChanged, because the language collections rewrite it on items that are
        /// already shown.
        /// </summary>
        public string Name
        {
            get => _Name;
            set => Set(ref _Name, value);
        }

        public string StringValue { get; set; }

        public string MessageId { get; set; }

        public string Locale { get; set; }

        /// <summary>
        /// The name of a region, looked up with ServiceRegions.FindByName.
        /// </summary>
        public string ServiceRegion { get; set; }

        public bool IsChecked { get; set; }

        public object ObjectValue { get; set; }

        public ServiceNetworks ServiceNetwork { get; set; }

        public Uri Uri { get; set; }
    }
}

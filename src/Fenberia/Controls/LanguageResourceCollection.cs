/*
 * Keeps each item's Name in sync with its MessageId by looking it up in DynamicResource.Instance.
 * Lookups happen at construction, on every insert, and again for all items whenever a CultureInfo
 * message arrives through the MvvmLight messenger.
 */
namespace Fenberia.Controls
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;

    using Fenberia.Data.Annotations;
    using Fenberia.Data.Models;
    using GalaSoft.MvvmLight.Messaging;

    public class LanguageResourceCollection : ObservableCollection<CommonData>
    {
        public LanguageResourceCollection()
        {
            Initialize();
        }

        public LanguageResourceCollection([NotNull] List<CommonData> list) : base(list)
        {
            Initialize();
        }

        public LanguageResourceCollection([NotNull] IEnumerable<CommonData> collection) : base(collection)
        {
            Initialize();
        }

        /// <summary>
        /// The base constructor copies the initial items without going through InsertItem, so
        /// UpdateNames must name them here.
        /// </summary>
        private void Initialize()
        {
            Messenger.Default.Register<CultureInfo>(this, OnCultureChanged);
            UpdateNames();
        }

        private void UpdateNames()
        {
            foreach (CommonData item in Items)
            {
                SetName(item);
            }
        }

        /// <summary>
        /// Add and Insert both come through this override, so every new item is named right after
        /// it is stored.
        /// </summary>
        protected override void InsertItem(int index, CommonData item)
        {
            base.InsertItem(index, item);
            SetName(item);
        }

        /// <summary>
        /// The culture argument is not read; every item is simply looked up again.
        /// </summary>
        private void OnCultureChanged(CultureInfo obj)
        {
            UpdateNames();
        }

        private void SetName(CommonData item)
        {
            // Items with a null or empty MessageId keep their current Name.
            if (string.IsNullOrEmpty(item.MessageId))
            {
                return;
            }

            item.Name = DynamicResource.Instance[item.MessageId];
        }
    }
}

/*
 * Keeps per-item content in step with the current language: a subclass overrides SetContents,
 * which runs for every inserted item. Once Initialize has registered with the MvvmLight messenger,
 * every CultureInfo message reruns SetContents over all items; the culture value itself is ignored
 * and serves only as a trigger.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Fenberia.Data.Annotations;
using GalaSoft.MvvmLight.Messaging;

namespace Fenberia.Controls
{
    public class LanguageCollection<T> : ObservableCollection<T>
    {
        public LanguageCollection()
        {
        }

        /// <summary>
        /// Items passed to these constructors do not go through InsertItem, so they get SetContents
        /// only when UpdateNames runs, as it does in Initialize.
        /// </summary>
        public LanguageCollection([NotNull] List<T> list)
            : base(list)
        {
        }

        public LanguageCollection([NotNull] IEnumerable<T> collection)
            : base(collection)
        {
        }

        protected void UpdateNames()
        {
            foreach (var resource in Items)
                SetContents(resource);
        }

        protected void Initialize()
        {
            Messenger.Default.Register<CultureInfo>(this, OnCultureChanged);
            UpdateNames();
        }

        private void OnCultureChanged(CultureInfo obj)
        {
            UpdateNames();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            SetContents(item);
        }

        protected virtual void SetContents(T item)
        {
        }
    }
}

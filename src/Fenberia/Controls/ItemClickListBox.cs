namespace Fenberia.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A ListBox base control.
    /// </summary>
    public class ItemClickListBox : ListBox
    {
        /// <summary>
        /// ItemClickList Constructor.
        /// </summary>
        static ItemClickListBox()
        {
            // The default style is looked up under this type's own key, so a theme style targeting
            // ItemClickListBox must exist.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemClickListBox),
                                                     new FrameworkPropertyMetadata(typeof(ItemClickListBox)));
        }

        /// <summary>
        /// An event when the selected list-box item is clicked.
        /// </summary>
        public event EventHandler<object> SelectedItemClicked;

        /// <summary>
        /// Prepares the container for an item. A delegate is registered to listen for mouse down events.
        /// </summary>
        /// <param name="element">Container the delegate is attached to.</param>
        /// <param name="item">Item that the event is raised for.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var listBoxItem = element as ListBoxItem;
            if (listBoxItem != null)
            {
                // Preview fires before ListBox handles the press, so IsSelected is still the old
                // state: a click on an unselected item selects it without raising the event, and
                // only a second click on it raises it.
                listBoxItem.PreviewMouseLeftButtonDown += (sender, args) =>
                {
                    if (listBoxItem.IsSelected)
                    {
                        RaiseItemClicked(sender);
                    }
                };
            }

            // Containers can be recycled and prepared again, and each preparation adds another
            // handler, so the event can fire more than once per click.
            base.PrepareContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Raise an SelectedItemClicked event with the item's DataContext, or with the item itself.
        /// </summary>
        /// <param name="clickedItem">Event source object</param>
        private void RaiseItemClicked(object clickedItem)
        {
            var listBoxItem = clickedItem as ListBoxItem;
            if (listBoxItem != null)
            {
                // Items produced from data carry that data as DataContext, so subscribers usually
                // get the bound item rather than the container.
                if (listBoxItem.DataContext != null)
                {
                    SelectedItemClicked?.Invoke(this, listBoxItem.DataContext);
                }
                else
                {
                    SelectedItemClicked?.Invoke(this, listBoxItem);
                }
            }
        }
    }
}

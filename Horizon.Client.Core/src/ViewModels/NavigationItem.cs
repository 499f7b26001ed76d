using System.ComponentModel;

namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// Data representing a category and identifier, along with other data about how it is displayed in the UI. 
    /// </summary>
    public class NavigationItem(string category, string? id = null) : INotifyPropertyChanged
    {
        /// <summary>
        /// Description of the category of the item.  For example, "Pool" or "Session"
        /// </summary>
        public string Category { get; } = category;

        /// <summary>
        /// Unique identifier of the item within its category.
        /// </summary>
        public string? Id { get; } = id;

        /// <summary>
        /// Display title of the item.
        /// </summary>
        public string? Title { get; set; }

        /// <summary>
        /// Associated data for previous page.
        /// </summary>
        public object? AssociatedData { get; set; }

        /// <summary>
        /// Determines if the item is a match for the specified category and ID.  If the item's ID is null then only category will be matched.
        /// </summary>
        /// <param name="category">The category to be kind of</param>
        /// <param name="id">THe id to be kind of</param>
        public bool IsKindOf(string category, string? id = null)
        {
            // A null Id matches any id in the category. For example, ("Pool", null) matches
            // ("Pool", "a") and ("Pool", null), while ("Pool", "a") matches only id "a".
            // Comparisons are ordinal and case-sensitive.
            return (category == Category) && ((Id == null) || (id == Id));
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Only SelectedIconSource and ShowBadge raise PropertyChanged. Changes to Title,
        /// AssociatedData, ImageSolid, Image or View are not announced to bindings.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }




        private object? selectedIconSource;
        public object? SelectedIconSource
        {
            get => selectedIconSource;
            set
            {
                // object != compares references, so assigning a different but equal instance still
                // raises a notification.
                if (selectedIconSource != value)
                {
                    selectedIconSource = value;
                    OnPropertyChanged(nameof(SelectedIconSource));
                }
            }
        }

        private bool showBadge;
        public bool ShowBadge
        {
            get => showBadge;
            set
            {
                if (showBadge != value)
                {
                    showBadge = value;
                    OnPropertyChanged(nameof(ShowBadge));
                }
            }
        }

        public string ImageSolid { get; set; }

        public string Image { get; set; }

        public string View { get; set; }
    }
}

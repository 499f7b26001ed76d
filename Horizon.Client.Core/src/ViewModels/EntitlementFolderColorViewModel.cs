/*
 * Represents one folder colour option: its name, its type, a solid brush for that type and a
 * vertical gradient derived from it, plus a selected state that the Select command sets.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Data.Converters;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;


namespace Horizon.Client.ViewModels
{
    public partial class EntitlementFolderColorViewModel : ViewModelBase
    {
        private string colorName;
        public string ColorName
        {
            get => colorName;
            set => SetProperty(ref colorName, value);
        }

        private FolderColorType colorType;
        public FolderColorType ColorType
        {
            get => colorType;
            set => SetProperty(ref colorType, value);
        }

        /// <summary>
        /// The enum value is cast to a uint, which SolidColorBrush reads as an ARGB colour.
        /// </summary>
        private static SolidColorBrush ToBrush(FolderColorEnum color) => new SolidColorBrush((uint)color);
        /// <summary>
        /// Any type not listed falls back to light green.
        /// </summary>
        public IBrush ForegroundColor => colorType switch
        {
            FolderColorType.LightGreen => ToBrush(FolderColorEnum.LightGreen),
            FolderColorType.Purple => ToBrush(FolderColorEnum.Purple),
            FolderColorType.DarkPurple => ToBrush(FolderColorEnum.DarkPurple),
            FolderColorType.Orange => ToBrush(FolderColorEnum.Orange),
            FolderColorType.Gray => ToBrush(FolderColorEnum.Gray),
            FolderColorType.Green => ToBrush(FolderColorEnum.Green),
            FolderColorType.Blue => ToBrush(FolderColorEnum.Blue),
            _ => ToBrush(FolderColorEnum.LightGreen)
        };

        public IBrush GradientBrush
        {
            get
            {
                // Lighten moves a channel 60% of the way to 255 and Darken keeps 70% of it. For a
                // channel of 100, Lighten gives 100 + 155 × 0.6 = 193 and Darken gives 70, with
                // the byte cast dropping fractions; alpha is kept.
                byte Lighten(byte component) => (byte)(component + (255 - component) * 0.6);
                byte Darken(byte component) => (byte)(component * 0.7);

                var baseBrush = ForegroundColor;
                if (baseBrush is SolidColorBrush solid)
                {
                    var baseColor = solid.Color;
                    var startColor = Color.FromArgb(baseColor.A, Lighten(baseColor.R), Lighten(baseColor.G), Lighten(baseColor.B));
                    var endColor = Color.FromArgb(baseColor.A, Darken(baseColor.R), Darken(baseColor.G), Darken(baseColor.B));

                    // The gradient runs top to bottom, from the darker colour at offset 0 to the
                    // lighter one at offset 1.
                    return new LinearGradientBrush
                    {
                        StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
                        EndPoint = new RelativePoint(0, 1, RelativeUnit.Relative),
                        GradientStops = new GradientStops
                    {
                        new GradientStop(endColor, 0),
                        new GradientStop(startColor, 1)
                    }
                    };
                }

                // A brush that is not solid is returned as it is.
                return ForegroundColor;
            }
        }
        [RelayCommand]
        private void Select()
        {
            // Only this option's flag is set; nothing here clears the flag on other options.
            IsSelected = true;
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            // Notifies on every assignment, even when the value has not changed.
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public EntitlementFolderColorViewModel(FolderColorType colorType, string colorName)
        {
            // Fields are set directly, so construction raises no change notifications.
            this.colorName = colorName;
            this.colorType = colorType;
        }

        public override string ToString()
        {
            // The option shows as its colour name wherever it is converted to text.
            return colorName;
        }
    }
}

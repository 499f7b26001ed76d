/*
 * Base class for view models shown in Prism regions that gives empty navigation callbacks and
 * active-state tracking, so derived classes override only the hooks they need. IsNavigationTarget
 * returns true, letting a region reuse an existing instance.
 */
using Prism;
using Prism.Regions;
using System;

namespace Horizon.Client.ViewModels
{
    public class NavigationViewModelBase : ViewModelBase, INavigationAware, IActiveAware
    {
        private bool _IsActive;
        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get => _IsActive;
            set
            {
                // IsActiveChanged fires only when the value really changes, so setting the same
                // value twice raises nothing.
                if (_IsActive != value)
                {
                    _IsActive = value;
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public virtual bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public virtual void OnNavigatedTo(NavigationContext navigationContext) { }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext) { }
    }
}

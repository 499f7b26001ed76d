using Prism.Regions;

namespace Horizon.Client
{
    /// <summary>
    /// One entry of a region's navigation trail: the title shown in the breadcrumb, the view
    /// navigated to and the parameters it was given. Entries are told apart by reference, so
    /// going back to an entry finds that very entry.
    /// </summary>
    public class NavigationJournal(string title, string target, NavigationParameters? parameters)
    {
        public string Title { get; } = title;

        public string Target { get; } = target;

        public NavigationParameters? Parameters { get; } = parameters;

        public override string ToString() => Title;
    }
}

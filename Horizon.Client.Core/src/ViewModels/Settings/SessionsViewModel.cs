/*
 * Base for server settings pages that list a server's sessions. On navigation it takes the server
 * from the navigation parameters, keeps its meaningful sessions, and turns them into session views
 * built by the derived class. Leaving the page clears the list, which makes Sessions null and
 * HasMeaningfulSession false.
 */
using Horizon.Client.Contracts;
using Prism.Regions;
using System.Collections.Generic;
using System.Linq;

namespace Horizon.Client.ViewModels.Settings
{
    public abstract class SessionsViewModel(ISessionViewFactory sessionViewFactory) :
        ServerSettingViewModelBase
    {
        protected readonly ISessionViewFactory sessionViewFactory = sessionViewFactory;

        private IEnumerable<ISession> meaningfulSessions;
        public IEnumerable<ISession> MeaningfulSessions
        {
            get => meaningfulSessions;
            set
            {
                // Sessions and HasMeaningfulSession are computed from this value, so their names
                // are raised too.
                SetProperty(ref meaningfulSessions, value);
                RaisePropertyChanged(nameof(HasMeaningfulSession));
                RaisePropertyChanged(nameof(Sessions));
                RaisePropertyChanged(nameof(MeaningfulSessions));
            }
        }

        protected abstract ISessionView CreateSessionView(ISession session, int sessionNumber);

        public IList<ISessionView> Sessions
        {
            get
            {
                // Each read builds new view objects through CreateSessionView rather than
                // returning earlier ones.
                if (MeaningfulSessions is null) return null;

                var sessions = new List<ISessionView>();
                int appSessionCount = 0;
                // OrderBy is stable and false sorts first, so desktops come before applications
                // and keep their original order. Desktops get number 0 and applications 1, 2 and
                // so on. For sessions [app A, desktop D, app B] the views are D:0, A:1, B:2.
                foreach(var session in MeaningfulSessions.OrderBy(s => s.IsApplication))
                {
                    if (session.IsApplication) ++appSessionCount;

                    var sessionView = CreateSessionView(session, appSessionCount);
                    sessions.Add(sessionView);
                }

                // Reading Sessions also resets the selection to the first view, or to null when
                // the list is empty.
                SelectedSession = sessions.FirstOrDefault();
                return sessions;
            }
        }

        public bool HasMeaningfulSession => MeaningfulSessions?.Any() == true;

        private ISessionView selectedSession;

        public ISessionView SelectedSession
        {
            get { return selectedSession; }
            set
            {
                // The hook sees the old and new values before the field changes, and it runs even
                // when the same view is set again.
                OnSelectedSessionChanged(selectedSession, value);
                SetProperty(ref selectedSession, value);
            }
        }

        protected virtual void OnSelectedSessionChanged(ISessionView oldValue, ISessionView newValue)
        {
            // NOOP BUT IF SOME CHILDREN NEEDS TO TRACK IT ...
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            Server = navigationContext.Parameters.GetValue<IServer>(nameof(Server));

            // Keeps sessions that are not collaborations, are meaningful, and are either desktops
            // or have at least one running application.
            MeaningfulSessions = Server.Sessions.Where(s => !s.IsCollaboration && s.IsMeaningful 
                && ( s.IsDesktop || s.RemoteContext.RunningApplications.Any() ));
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            MeaningfulSessions = null;
        }
    }
}

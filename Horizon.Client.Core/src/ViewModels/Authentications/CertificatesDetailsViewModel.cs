/*
 * Backs a dialog that shows the certificates passed in its "Certificates" parameter.
 * OnDialogOpened wraps each X509Certificate2 in a CertificateViewModel, selects the first one and
 * raises notifications for every member the view binds to.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Contracts;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.Authentications;

public partial class CertificatesDetailsViewModel : ViewModelBase, IDialogAware
{
    private readonly ILoggerFactory loggerFactory;
    private readonly ICertificateService certificateService;
    private readonly IWindowManager windowManager;

    [ObservableProperty]
    public ObservableCollection<ICertificateItem> certificates = new();
    public bool HasMultiCertificates => this.Certificates.Count > 1;

    [ObservableProperty]
    public ICertificateItem? selectedCertificate;

    public string Title
    {
        get
        {
            // With several certificates, or none selected, the title has no name; a single
            // certificate named host gives the viewer title followed by ": host".
            if (this.HasMultiCertificates || this.SelectedCertificate == null)
            {
                return Assets.Resources.CertificateViewer_Text;
            }
            else
            {
                return $"{Assets.Resources.CertificateViewer_Text}: {this.SelectedCertificate.Name}";
            }
        }
    }

    public CertificatesDetailsViewModel(ILoggerFactory loggerFactory, ICertificateService certService, IWindowManager windowManager)
    {
        this.loggerFactory = loggerFactory;
        this.certificateService = certService;
        this.windowManager = windowManager;
        this.SelectedCertificate = null;
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed(DialogResult result)
    {
    }

    public void OnDialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
    {
        // Cleared so that reopening the same instance does not append to the previous list.
        this.Certificates.Clear();
        var certs = parameters.GetValue<System.Security.Cryptography.X509Certificates.X509Certificate2Collection>("Certificates");
        foreach (var cert in certs)
        {
            var item = new CertificateViewModel(this.loggerFactory, this.certificateService, this.windowManager, cert);
            this.Certificates.Add(item);
        }
        // Indexing throws when the collection was empty, so at least one certificate must be
        // passed.
        this.SelectedCertificate = this.Certificates[0];
        this.RaisePropertyChanged(nameof(Certificates));
        this.RaisePropertyChanged(nameof(SelectedCertificate));
        // HasMultiCertificates and Title are computed from other members, so they need explicit
        // notifications after the list changes.
        this.RaisePropertyChanged(nameof(this.HasMultiCertificates));
        this.RaisePropertyChanged(nameof(this.Title));
    }

    public event Action<DialogResult>? RequestClose;
}

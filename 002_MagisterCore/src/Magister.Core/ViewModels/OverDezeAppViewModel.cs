/*
 * Backs the about screen. The constructor fills fixed app, publisher and link strings, plus
 * version and device details from IInfoService and CrossDeviceInfo. Each property skips unchanged
 * values by ordinal comparison and notifies any command that uses it. The commands open the stored
 * links, a fixed help page, or a feedback mail whose body carries the version and device details.
 */
using System;
using Magister.Api.Interface;
using DravaRel.ViewModels.Localization;
using Magister.Core.ViewModels.Base;
using Plugin.DeviceInfo;
using Magister.Api.Helper;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
  public class OverDezeAppViewModel : BaseViewModel
  {
    private readonly IInfoService infoService;

    public OverDezeAppViewModel(IInfoService infoService)
    {
      this.infoService = infoService ?? throw new ArgumentNullException(nameof(IInfoService));
      Applicatie = "Magister";
      Uitgever = "Voorbeeld Uitgeverij";
      Privacyverklaring = "https://www.app.example/privacy/";
      ResponsibleDisclosure = "https://www.publisher.example/responsible-disclosure/";
      // Version and device details are read once here; nothing refreshes them later.
      Versie = this.infoService.AppVersion;
      DeviceType = CrossDeviceInfo.Current.Model;
      Platform = CrossDeviceInfo.Current.Platform.ToString();
      OSVersie = CrossDeviceInfo.Current.Version;
    }

    private string applicatie;
    public string Applicatie
    {
      get { return applicatie; }
      set
      {
        if(string.Equals(applicatie, value, StringComparison.Ordinal)) return;
        applicatie = value;
        OnPropertyChanged(() => Applicatie);
      }
    }

    private string uitgever;
    public string Uitgever
    {
      get { return uitgever; }
      set
      {
        if (string.Equals(uitgever, value, StringComparison.Ordinal)) return;
        uitgever = value;
        OnPropertyChanged(() => Uitgever);
      }
    }

    private string versie;
    public string Versie
    {
      get { return versie; }
      set
      {
        if (string.Equals(versie, value, StringComparison.Ordinal)) return;
        versie = value;
        // Version, device and OS values appear in the feedback mail body, so changing them also
        // re-raises that command.
        OnPropertyChanged(() => OpenFeedbackMailCommand);
        OnPropertyChanged(() => Versie);
      }
    }

    private string deviceType;
    public string DeviceType
    {
      get { return deviceType; }
      set
      {
        if (string.Equals(deviceType, value, StringComparison.Ordinal)) return;
        deviceType = value;
        OnPropertyChanged(() => OpenFeedbackMailCommand);
        OnPropertyChanged(() => DeviceType);

      }
    }

    private string platform;
    public string Platform
    {
      get { return platform; }
      set
      {
        if (string.Equals(platform, value, StringComparison.Ordinal)) return;
        platform = value;
        OnPropertyChanged(() => OpenFeedbackMailCommand);
        OnPropertyChanged(() => Platform);

      }
    }

    private string oSVersie;
    public string OSVersie
    {
      get { return oSVersie; }
      set
      {
        if (string.Equals(oSVersie, value, StringComparison.Ordinal)) return;
        oSVersie = value;
        OnPropertyChanged(() => OpenFeedbackMailCommand);
        OnPropertyChanged(() => OSVersie);
      }
    }

    private string privacyverklaring;
    public string Privacyverklaring
    {
      get { return privacyverklaring; }
      set
      {
        if (string.Equals(privacyverklaring, value, StringComparison.Ordinal)) return;
        privacyverklaring = value;
        OnPropertyChanged(() => OpenPrivacyverklaringCommand);
        OnPropertyChanged(() => Privacyverklaring);
      }
    }

    private string responsibleDisclosure;
    public string ResponsibleDisclosure
    {
      get { return responsibleDisclosure; }
      set
      {
        if (string.Equals(responsibleDisclosure, value, StringComparison.Ordinal)) return;
        responsibleDisclosure = value;
        OnPropertyChanged(() => OpenResponsibleDisclosureCommand);
        OnPropertyChanged(() => ResponsibleDisclosure);
      }
    }

    /// <summary>
    /// Each of these getters builds a new Command on every read, so a raised notification hands the
    /// binding a fresh instance.
    /// </summary>
    public Command OpenFeedbackMailCommand => new Command(() =>
    {
      OpenFeedbackMail();
    });

    public Command OpenPrivacyverklaringCommand => new Command(() =>
    {
      OpenUri(Privacyverklaring);
    });

    public Command OpenFaqCommand => new Command(() =>
    {
      Device.OpenUri(new System.Uri("https://www.app.example/voor-iedereen/leerlingen-en-ouders/"));
    });

    public Command OpenResponsibleDisclosureCommand => new Command(() =>
    {
      OpenUri(ResponsibleDisclosure);
    });

    public override void Initialize(object parameter)
    {
      base.Initialize(parameter);
      // The log title comes from localized resources and is set after the base initialization.
      LogTitle = AppResources.OverDezeAppLabel;
    }
    private Task OpenFeedbackMail()
    {
      // Builds a mailto with a fixed subject. The body lists app version, then device model,
      // platform and OS version, separated by CRLF and escaped with Uri.EscapeUriString.
      return OpenUri($"mailto:feedback@app.example?subject=Feedback&body={Uri.EscapeUriString($"Technische informatie: \r\nApp versie: {Versie}\r\nDevice: {DeviceType} {Platform} {OSVersie}\r\n\r\n")}");
    }

    private Task  OpenUri(string uri)
    {
      try
      {
        // The Uri constructor throws on a malformed string, and Device.OpenUri can throw too.
        // Either failure is reported under the "OpenUrl" tag instead of reaching the command.
        Device.OpenUri(new Uri(uri));
        return Task.FromResult(0);
      }
      catch (Exception ex)
      {
        ex.ReportError("OpenUrl", ex.Message);
        return null;
      }
    }
  }
}

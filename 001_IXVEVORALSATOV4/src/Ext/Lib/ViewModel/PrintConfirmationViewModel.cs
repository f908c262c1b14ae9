using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using IXVEVO.OneDriver.MUILib;
using IXVEVO.RALSATO.V4.Ext.Lib.Model;

namespace IXVEVO.RALSATO.V4.Ext.Lib.ViewModel
{
    /// <summary>
    /// What PrintConfirmationView shows for one destination printer. SetModel fills it from a
    /// PTModel and starts the status display; the model's events, raised on any thread, are
    /// applied on the thread that called SetModel.
    /// </summary>
    public class PrintConfirmationViewModel : INotifyPropertyChanged
    {
        #region - Constants

        private const string ImageFolder = "pack://application:,,,/IXVEVO.RALSATO.V4.Ext.Lib;component/Resources/Images/";

        #endregion

        #region - Private member variables

        private SynchronizationContext _Context;
        private bool _IsAlwaysDisplayChecked;
        private bool _PrivatePickupToggleChecked;
        private string _IPAddress;
        private string _StatusText;
        private string _StatusImage;
        private bool _IsStatusPending;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region - public Property

        public PTModel Model { get; private set; }

        public bool IsAlwaysDisplayChecked
        {
            get { return _IsAlwaysDisplayChecked; }
            set { _IsAlwaysDisplayChecked = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts at the model's value, so the view sends a private pickup request only when the
        /// user changed the toggle.
        /// </summary>
        public bool PrivatePickupToggleChecked
        {
            get { return _PrivatePickupToggleChecked; }
            set { _PrivatePickupToggleChecked = value; OnPropertyChanged(); }
        }

        public string DisplayName { get; private set; }

        public string LocationText { get; private set; }

        public string OrganizationName { get; private set; }

        public bool IsOrganizationVisible { get; private set; }

        public string OrganizationImage { get; private set; }

        /// <summary>
        /// The device image file named in the ticket, or the default image.
        /// </summary>
        public string DeviceImage { get; private set; }

        public string IPAddress
        {
            get { return _IPAddress; }
            private set { _IPAddress = value; OnPropertyChanged(); }
        }

        public string StatusText
        {
            get { return _StatusText; }
            private set { _StatusText = value; OnPropertyChanged(); }
        }

        public string StatusImage
        {
            get { return _StatusImage; }
            private set { _StatusImage = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// True from SetModel until the first status arrives; the view shows a spinner meanwhile.
        /// </summary>
        public bool IsStatusPending
        {
            get { return _IsStatusPending; }
            private set { _IsStatusPending = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Private pickup is offered for a cloud destination whose dashboard enables it.
        /// </summary>
        public bool IsPrivatePickupVisible { get; private set; }

        /// <summary>
        /// The toggle can be changed only when the ticket says the setting is settable.
        /// </summary>
        public bool IsPrivatePickupEnabled { get; private set; }

        public string PickupModeText { get; private set; }

        public string PrivatePickupHintText { get; private set; }

        public string InfoIcon { get; private set; }

        #endregion

        #region - public method

        /// <summary>
        /// Shows the model's printer and starts its status: polling for a printer with a local
        /// address, one question to the companion app otherwise.
        /// </summary>
        public void SetModel(PTModel model)
        {
            _Context = SynchronizationContext.Current;
            Model = model;
            IsAlwaysDisplayChecked = model.AlwaysDisplayChecked;
            PrivatePickupToggleChecked = model.PrivatePickupToggleChecked;
            DisplayName = model.DisplayName;
            LocationText = model.LocationText;
            OrganizationName = model.OrganizationName;
            IsOrganizationVisible = !string.IsNullOrEmpty(model.OrganizationName);
            OrganizationImage = model.OrganizationType == OrganizationTypeEnum.Unknown ? null : ImageFolder + "Organization" + model.OrganizationType + ".png";
            DeviceImage = model.DeviceImagePath ?? ImageFolder + "DeviceDefault.png";
            IsPrivatePickupVisible = model.ConnectionType == ConnectionType.Cloud && model.IsJobPrivatePickupEnabledInDashboard == true;
            IsPrivatePickupEnabled = model.IsPrivatePickupSettable == true;
            PickupModeText = MUIHelper.Instance.GetString("DESC_PRIVATE_PICKUP");
            PrivatePickupHintText = MUIHelper.Instance.GetString("DESC_PRIVATE_PICKUP_HINT");
            InfoIcon = ImageFolder + "Info.png";
            IPAddress = model.IPAddress;
            IsStatusPending = true;
            OnPropertyChanged(string.Empty);

            model.OnDeviceStatusChanged += OnDeviceStatusChanged;
            model.OnIPAddressChanged += OnIPAddressChanged;
            if (model.IsLocalPrinterAvailable)
            {
                model.StartMonitoringLocalStatus();
            }
            else
            {
                model.RefreshRemoteStatus();
            }
        }

        /// <summary>
        /// Stops the model's status polling and stops showing its events.
        /// </summary>
        public void StopMonitoringStatus()
        {
            if (Model != null)
            {
                Model.StopMonitoringStatus();
                Model.OnDeviceStatusChanged -= OnDeviceStatusChanged;
                Model.OnIPAddressChanged -= OnIPAddressChanged;
            }
        }

        #endregion

        #region - private method

        private void OnDeviceStatusChanged(DeviceStatusArgs args)
        {
            RunOnContext(() =>
            {
                DeviceStatusEx status = args?.Status ?? DeviceStatusEx.Unchecked;
                string text = MUIHelper.Instance.GetString(args?.Message ?? "DESC_UNKNOWN");
                if ((args?.Message ?? string.Empty).StartsWith("FMT_"))
                {
                    text = string.Format(text, DisplayName);
                }

                StatusText = text;
                StatusImage = ImageFolder + GetStatusImageName(status);
                IsStatusPending = false;
            });
        }

        private void OnIPAddressChanged(string newIp)
        {
            RunOnContext(() => IPAddress = newIp);
        }

        private void RunOnContext(System.Action action)
        {
            if (_Context == null)
            {
                action();
            }
            else
            {
                _Context.Post(state => action(), null);
            }
        }

        private static string GetStatusImageName(DeviceStatusEx status)
        {
            switch (status)
            {
                case DeviceStatusEx.LocalNormal:
                case DeviceStatusEx.RemoteNormal:
                    return "StatusNormal.png";
                case DeviceStatusEx.LocalWarning:
                case DeviceStatusEx.RemoteWarning:
                    return "StatusWarning.png";
                case DeviceStatusEx.LocalError:
                case DeviceStatusEx.RemoteError:
                    return "StatusError.png";
                case DeviceStatusEx.LocalOffline:
                case DeviceStatusEx.RemoteOffline:
                    return "StatusOffline.png";
                default:
                    return "StatusUnknown.png";
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}

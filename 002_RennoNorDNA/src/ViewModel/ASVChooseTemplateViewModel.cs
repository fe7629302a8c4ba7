using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;

namespace RennoNor.DNA.ViewModel
{
    /// <summary>
    /// The user-defined MACs of a chosen switch as the template for all (reached only with
    /// UseTemplateFromDevice). On arrival each target switch's list is read into
    /// AllASVTemplate; on leaving, UserDefineMACList becomes a copy of the chosen one.
    /// </summary>
    public class ASVChooseTemplateViewModel : WizardPageViewModelBase<AutoSurveillanceVLAN>
    {
        public ASVChooseTemplateViewModel(AutoSurveillanceVLAN param) : base(param) { }

        /// <summary>
        /// The switches' templates the page lists; the chosen one has IsSelect.
        /// </summary>
        public ObservableCollection<ASVTemplateInfo> Templates
        {
            get { return AllASVTemplate.Single.AllTemplate; }
        }

        public override string DisplayName
        {
            get { return Application.Current.FindResource("ASV_Step2").ToString(); }
        }

        internal override bool IsValid()
        {
            return Templates.Any(o => o.IsSelect);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName != "IsCurrentPage")
                return;
            if (IsCurrentPage)
            {
                // Emptied first: the chosen template's entries are copied in when the page is left.
                ConfigParam.UserDefineMACList.Clear();
                Templates.Clear();
                LibManager.mSingle.ShowUserDefinMACAddressEvent += mSingle_ShowUserDefinMACAddressEvent;
                foreach (ASVExecution_StatusInfo device in ConfigParam.ExecuteList)
                {
                    Templates.Add(new ASVTemplateInfo(device.DeviceMAC, device.DeviceIP, device.ModelName, device.SerialNumber));
                    LibManager.mSingle.GetUserDefineMAC(device);
                }
            }
            else
            {
                LibManager.mSingle.ShowUserDefinMACAddressEvent -= mSingle_ShowUserDefinMACAddressEvent;
                ASVTemplateInfo template = Templates.FirstOrDefault(o => o.IsSelect);
                if (template == null)
                    return;
                // Copies: the template's own entries are the ones deleted from its switch.
                foreach (UserDefineMAC item in template.Details)
                {
                    UserDefineMAC copy = new UserDefineMAC();
                    copy.Copy(item);
                    ConfigParam.UserDefineMACList.Add(copy);
                }
                SequencingService.SetCollectionSequence(ConfigParam.UserDefineMACList);
            }
        }

        private void mSingle_ShowUserDefinMACAddressEvent(string mac, ObservableCollection<UserDefineMAC> list)
        {
            AllASVTemplate.Single.CopyDetails(mac, list);
        }

        public override bool IsVisible { get { return false; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return false; } }

        public override string CurrentPageIndex { get { return "2"; } }
    }

    /// <summary>
    /// The ASV settings and user-defined MACs to set. With one target switch its present ASV
    /// settings are read in on arrival (ASVWizardDialog fills them in). Beside the settings'
    /// Error (VLAN ID and MACs), which the wizard checks, the state must be chosen.
    /// </summary>
    public class ASVConfigViewModel : WizardPageViewModelBase<AutoSurveillanceVLAN>
    {
        public ASVConfigViewModel(AutoSurveillanceVLAN param) : base(param) { }

        public override string DisplayName
        {
            get { return Application.Current.FindResource("ASV_Step3").ToString(); }
        }

        internal override bool IsValid()
        {
            return ConfigParam.SurveillanceVLANState.HasValue;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsCurrentPage" && IsCurrentPage && ConfigParam.ExecuteList.Count == 1)
            {
                LibManager.mSingle.GetASVConfig(ConfigParam.ExecuteList[0]);
            }
        }

        public override bool IsVisible { get { return false; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return false; } }

        public override string CurrentPageIndex { get { return "3"; } }
    }
}

/*
 * Defines the switch selection step of the auto surveillance VLAN wizard. Its validity check also
 * fills in the shared parameter: when the device cache has selected switches, it rebuilds
 * ExecuteList with one status entry for each switch.
 */
using RennoNor.DNA.Common;
using System.Linq;

namespace RennoNor.DNA.ViewModel
{
    public class ASVSwitchViewModel : WizardPageViewModelBase<AutoSurveillanceVLAN>
    {
        public ASVSwitchViewModel(AutoSurveillanceVLAN param) : base(param) { }

        public override string DisplayName
        {
            get { return System.Windows.Application.Current.FindResource("ASV_Step1").ToString(); }
        }

        /// <summary>
        /// Returns false and leaves ExecuteList untouched when the cache gives null or no switches.
        /// </summary>
        internal override bool IsValid()
        {
            var switchList = DDPDeviceCaches.Single.GetSelectedSwitchDevice();
            if (switchList != null && switchList.Count() > 0)
            {
                // The list is cleared first so repeated validation does not add duplicates; two
                // selected switches give exactly two entries.
                ConfigParam.ExecuteList.Clear();
                foreach (var one in switchList)
                {
                    var data = new ASVExecution_StatusInfo(one.DeviceMAC, one.DeviceIP, one.ModelName, one.SerialNumber, one.IsDDPSupported, one.DDPVersion, one.DDPSubVersion);
                    data.OptionFunction = one.OptionFunction;
                    ConfigParam.ExecuteList.Add(data);
                }
                return true;
            }
            return false;
        }

        public override bool IsVisible { get { return false; } }

        public override bool IsShowHeader { get { return true; } }

        public override bool IsCompleted { get { return false; } }

        public override string CurrentPageIndex { get { return "1"; } }
    }
}

/*
 * Builds and runs the auto-surveillance-VLAN wizard over one shared AutoSurveillanceVLAN
 * configuration. Its five pages (switch selection, template choice, configuration, summary and
 * result) all receive the same configuration object, and the wizard starts on the first of them.
 * When sending, it fills in a default port list. If the surveillance VLAN state is on, it also
 * clears the stored user-defined MAC entries on devices that have a template. It then hands the
 * configuration and the current-configuration dictionary to the library singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;
using System.Windows;

namespace RennoNor.DNA.ViewModel
{
    public class ASVWizardModel : WizardPageViewMode<AutoSurveillanceVLAN>
    {
        private Dictionary<string, CurrentASVConfiguration> currentDic = new Dictionary<string, CurrentASVConfiguration>();
        /// <summary>
        /// The setter replaces the dictionary outright; OnRequestSendParam reads the field at send
        /// time, so whichever dictionary was set last is the one sent.
        /// </summary>
        public Dictionary<string, CurrentASVConfiguration> CurrentConfigDic { get { return currentDic; } set { currentDic = value; } }
        public ASVWizardModel()
        {
            _commonConfig = new AutoSurveillanceVLAN();
            CurrentPage = Pages[0];
        }
        public override void CreatePages()
        {
            ASVSwitchViewModel swPage = new ASVSwitchViewModel(BasicConfig);
            swPage.IsFirstConfigPage = true;
            ASVChooseTemplateViewModel tempPage = new ASVChooseTemplateViewModel(BasicConfig);
            ASVConfigViewModel configPage = new ASVConfigViewModel(BasicConfig);
            ASVSummaryViewModel confirmPage = new ASVSummaryViewModel(BasicConfig);
            ASVResultViewModel resultPage = new ASVResultViewModel(BasicConfig);
            _pages = new System.Collections.ObjectModel.ReadOnlyCollection<WizardPageViewModelBase<AutoSurveillanceVLAN>>(new WizardPageViewModelBase<AutoSurveillanceVLAN>[] { swPage, tempPage, configPage, confirmPage, resultPage });
        }
        public override void OnRequestSendParam()
        {
            Action<AutoSurveillanceVLAN> action = delegate(AutoSurveillanceVLAN param)
            {
                // A blank or whitespace-only port list is sent as "All".
                if (string.IsNullOrWhiteSpace(param.TagPortlist)) param.TagPortlist = "All";
                if (param.SurveillanceVLANState.Value)
                {
                    foreach (var device in param.ExecuteList)
                    {
                        // Only the first template whose DeviceMAC equals the device's MAC is used;
                        // devices with no template are skipped.
                        var deviceTemp = AllASVTemplate.Single.AllTemplate.FirstOrDefault(o => o.DeviceMAC.Equals(device.DeviceMAC));
                        if (deviceTemp != null)
                        {
                            foreach (var macItam in deviceTemp.Details)
                            {
                                LibManager.mSingle.DelUserDefineMACList(device.DeviceMAC, device.DeviceIP, device.DDPVersion, device.DDPSubVersion, new DDPAuthentication(param.UserName, param.Password), macItam);
                            }
                        }
                    }
                }
                LibManager.mSingle.SendASVConfig(param, currentDic);
            };
            action(BasicConfig);
        }
    }
}

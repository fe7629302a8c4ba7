/*
 * Builds a three-page wizard for setting the system time: a time entry page, a summary page and a
 * result page, each built around the same BasicConfig settings object. When a send is requested,
 * that object goes through a static delegate to LibManager.mSingle.SetSystemTime.
 */
using System;
using System.Collections.Generic;
using RennoNor.DNA.DNALib;
using RennoNor.DNA.Common;
using RennoNor.DNA.View;
using System.Collections.ObjectModel;
using RennoNor.DNA.ViewModel;

namespace RennoNor.DNA.ViewModel
{
    public class SynchSysTimeWizardViewModel : WizardPageViewMode<SetSystemTimeInfo>
    {
        public SynchSysTimeWizardViewModel()
        {
            _commonConfig = new SetSystemTimeInfo();
            CurrentPage = Pages[0];
        }

        public override void CreatePages()
        {
            SynchTimeViewModel page1 = new SynchTimeViewModel(BasicConfig);
            // Only the first page is marked as the first configuration page.
            page1.IsFirstConfigPage = true;
            SynchSymmaryViewModel page2 = new SynchSymmaryViewModel(BasicConfig);
            SynchResultViewModel page3 = new SynchResultViewModel(BasicConfig);

            List<WizardPageViewModelBase<SetSystemTimeInfo>> list = new List<WizardPageViewModelBase<SetSystemTimeInfo>>();
            list.Add(page1);
            list.Add(page2);
            list.Add(page3);

            // Wrapped read-only so the page set cannot change after creation.
            _pages = new ReadOnlyCollection<WizardPageViewModelBase<SetSystemTimeInfo>>(list);
        }

        /// <summary>
        /// Static, so every wizard instance shares this one delegate.
        /// </summary>
        static Action<SetSystemTimeInfo> setSystemTime = (param) =>
        {
            LibManager.mSingle.SetSystemTime(param);
        };

        public override void OnRequestSendParam()
        {
            setSystemTime(BasicConfig);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RennoNor.DNA.Common;
using RennoNor.DNA.DNALib;

namespace RennoNor.DNA.ViewModel
{
	public class ChangeAuthWizardModel : WizardPageViewMode<ChangeAuthentication>
	{
		public ChangeAuthWizardModel()
		{
			_commonConfig = new ChangeAuthentication();
			// Pages[0] is the ChangeAuthViewModel page, because CreatePages adds it first.
			CurrentPage = Pages[0];
		}
		public override void CreatePages()
		{
			// Both pages are given the same BasicConfig object.
			ChangeAuthViewModel page1vm = new ChangeAuthViewModel(BasicConfig);
			ChangeAuthResultViewModel page2vm = new ChangeAuthResultViewModel(BasicConfig);

			List<WizardPageViewModelBase<ChangeAuthentication>> list = new List<WizardPageViewModelBase<ChangeAuthentication>>();
			list.Add(page1vm);
			list.Add(page2vm);
			_pages = new ReadOnlyCollection<WizardPageViewModelBase<ChangeAuthentication>>(list);
		}

		public override void OnRequestSendParam()
		{
			Action<ChangeAuthentication> onchange = new Action<ChangeAuthentication>(delegate(ChangeAuthentication param)
			{
				DNALib.LibManager.mSingle.ChangeAuthentication(param);
			}
			);
			// BeginInvoke runs the change on a thread-pool thread and returns without waiting for
			// it; EndInvoke ends the call and writes what it threw to the error log.
			onchange.BeginInvoke(BasicConfig, ar =>
			{
				try
				{
					onchange.EndInvoke(ar);
				}
				catch (Exception ex)
				{
					ErrorLog.Write(ex);
				}
			}, null);
		}
	}
}

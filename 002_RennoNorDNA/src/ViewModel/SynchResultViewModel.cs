using RennoNor.DNA.Common;

namespace RennoNor.DNA.ViewModel
{
    /// <summary>
    /// Each device's result of setting the time.
    /// </summary>
    public class SynchResultViewModel : ResultPageViewModel<SetSystemTimeInfo>
    {
        public SynchResultViewModel(SetSystemTimeInfo param) : base(param, "SynchTime_Result", "3") { }
    }
}

// Stand-in for VEE's object model (Agilent.Vee.ObjectModel): the enums, service ids,
// interfaces and plain state-keeping services that Veemix90 and VeeDefs call.
namespace Agilent.Vee.ObjectModel
{
    public enum ExecutionMode
    {
        BestEffort,
        BestEffortComExternalUserFunc,
        CommonExternalUserFunc,
        ComServerOnlyLocal,
        ComServerOnlyStayAlive,
        NativeComServerAway,
        NativeComServerOnlyLocal
    }

    public enum ViewMode
    {
        Detail,
        Panel
    }
}

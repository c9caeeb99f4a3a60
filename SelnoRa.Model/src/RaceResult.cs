using System.Xml.Serialization;

namespace SelnoRa.Model {
    public enum ResultStatus {
        Finished,
        Started,
        Out,
        None = Finished,
    }

    /// <summary>
    /// None comes first so that it has the default value and sorts ahead of every penalty code.
    /// </summary>
    public enum ResultCode {
        None, // Always displayed first.
        DNC, DNS, OCS, ZFP, UFD, BFD, NSC, DNF, // DNF as a result implies finished.
        TLE, RET, DSQ, DNE, RDG, SCP,
    }
}

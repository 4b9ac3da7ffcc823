/*
 * Declares enums for dialog kinds and result format versions, plus delegate signatures for dialog,
 * log, procedure-completion, connection-change and status notifications.
 */
using System;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.ValiFrameRemote
{
    public enum VFDialogE
    {
        Form,
        MessageBox,
        ConnectionDialog,
        UserInformationDialog,
        UserDecisionDialog,
        /// <summary>
        /// Referencing InfoDialog triggers a compiler warning; it keeps value 5, so removing it
        /// would renumber later members.
        /// </summary>
        [Obsolete("It is recommended to use UserInformationDialog instead")] InfoDialog,
        UserInputDialog,
        ParameterSetUpDialog,
        LicenseSelectionDialog
    }

    /// <summary>
    /// Version1 is 0, so an unassigned ResultFormatE defaults to it.
    /// </summary>
    public enum ResultFormatE { Version1, Version2 }

    public delegate void DialogShowEventHandler(Object sender, VFDialogInformation dialogInformation);
    public delegate void LogEntryChangedEventHandler(VFLogEntry logEntry);
    public delegate void LogChangedEventHandler(string logEntry);
    public delegate void ProcedureCompletedEventHandler(int procedureId, string xmlResult);
    public delegate void ConnectionChangeRequiredEventHandler(Base.VFConnectionSetup connection);
    public delegate void StatusChangedEventHandler(Object sender, String description);
}

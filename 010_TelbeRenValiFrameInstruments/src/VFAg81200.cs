namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Lists the input termination choices for the instrument; the names carry the impedance in
    /// ohms, 50 for a center-tapped input and 100 for a differential input.
    /// </summary>
    public enum TerminationE { CenterTapped50, Differential100 }

    /// <summary>
    /// Enumeration that controls which external trigger out mode to use.
    /// </summary>
    public enum TriggerOutModeE { Clock, Sequencer }

    /// <summary>
    /// Enumeration that controls whether sub-segments should be restarted for each loop or if they should behave as a single branch.
    /// </summary>
    public enum SegmentResolutionModeE { AUTomatic, MANual }

    /// <summary>
    /// Enumeration that controls if normal and/or complement outputs should be used.
    /// </summary>
    public enum ConnectorE { Normal, Complement, Both };

    /// <summary>
    /// Enumeration that controls the mode of the cycle data adder.
    /// </summary>
    public enum ChannelAddModeE { OFF, D2, D4, A2 };
}

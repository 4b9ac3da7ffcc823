using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFAgE50xx : VFVisaInstrument, IVFInstrument
    {
        // Constructor
        public VFAgE50xx() : base("AgE50xx")
        {
            m_model.Value = "E50xx";
            m_company.Value = "Keysight Technologies";
        }

        /// <summary>
        /// Connects to the instrument.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="timeOut"></param>
        /// <param name="queryIdentity"></param>
        /// <param name="performReset"></param>
        protected override void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            base.ConnectSpecific(address, timeOut, queryIdentity, performReset);
        }

        #region Basics

        /// <summary>
        /// Sets count of measured parameters
        /// </summary>
        public void SetParameterCount(int channel, int count)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":PAR:COUN " + count);
        }

        /// <summary>
        /// Sets the measurement parameter in the selected window.
        /// </summary>
        /// <param name="trace">the trace in which to set the parameter</param>
        /// <param name="parameterType">the parameter to measure</param>
        public void SetParameterType(int channel, int trace, EnaSingleEndedFrequencyParamE parameterType)
        {
            if (!Connected)
                return;

            SendCommand($":CALC{channel}:PAR{trace}:DEF {parameterType}");
        }

        /// <summary>
        /// Sets the title of the selected window.
        /// </summary>
        public void SetTitle(int channel, string title)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":TITL:DATA \"" + title + "\"");
            // An empty title also hides the title area. Any other text shows it.
            if (title.Length > 0)
                SendCommand(":DISP:WIND" + channel + ":TITL:STAT ON");
            else
                SendCommand(":DISP:WIND" + channel + ":TITL:STAT OFF");
        }

        /// <summary>
        /// Sets the number of frequency points to measure
        /// </summary>
        public void SetPointCount(int channel, int numberOfPoints)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":SWE:POIN " + numberOfPoints);
        }

        /// <summary>
        /// Gets the number of frequency points to measure
        /// </summary>
        public int GetPointCount(int channel)
        {
            return QueryInt("Measurement points of the channel", ":SENS" + channel + ":SWE:POIN?");
        }

        /// <summary>
        /// Sets the start frequency
        /// </summary>
        public void SetFrequencyStart(int channel, double frequency)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":FREQ:STAR " + frequency.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the start frequency
        /// </summary>        
        public double GetFrequencyStart(int channel)
        {
            if (!Connected)
                return 0;

            return QueryDouble("Frequency Start", ":SENS" + channel + ":FREQ:STAR?");
        }

        /// <summary>
        /// Sets the stop frequency
        /// </summary>
        public void SetFrequencyStop(int channel, double frequency)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":FREQ:STOP " + frequency.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the stop frequency
        /// </summary>        
        public double GetFrequencyStop(int channel)
        {
            if (!Connected)
                return 0;

            return QueryDouble("Frequency Stop", ":SENS" + channel + ":FREQ:STOP?");
        }

        /// <summary>
        /// Sets the center frequency
        /// </summary>
        public void SetFrequencyCenter(int channel, double frequency)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":FREQ:CENT " + frequency.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the center frequency
        /// </summary>        
        public double GetFrequencyCenter(int channel)
        {
            if (!Connected)
                return 0;

            return QueryDouble("Frequency Center", ":SENS" + channel + ":FREQ:CENT?");
        }

        /// <summary>
        /// Sets the frequency span
        /// </summary>
        public void SetFrequencySpan(int channel, double frequency)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":FREQ:SPAN " + frequency.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Toggles the frequency sweep linear/log.
        /// </summary>
        public void SetFrequencySpan(int channel, SweepE sweepType)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":SWE:TYPE " + sweepType);
        }

        /// <summary>
        /// Sets the start & stop frequency, the sweep type and the number of points
        /// </summary>
        public void SetFrequencySweepRange(int channel, double frequencyStart, double frequencyStop, SweepE sweepType, int numberOfPoints)
        {
            if (!Connected)
                return;

            // Stop is sent before start. Setting a start frequency above the current stop first
            // would make the instrument move the stop, so this order keeps both values as given
            // when the range moves upward.
            SendCommand(":SENS" + channel + ":FREQ:STOP " + frequencyStop.ToString(CultureInfo.InvariantCulture));
            SendCommand(":SENS" + channel + ":FREQ:STAR " + frequencyStart.ToString(CultureInfo.InvariantCulture));
            SendCommand(":SENS" + channel + ":SWE:POIN " + numberOfPoints);
            SendCommand(":SENS" + channel + ":SWE:TYPE " + sweepType);
        }

        /// <summary>
        /// Sets the result format displayed (like MLOG, SLIN, etc.)
        /// </summary>
        public void SetResultFormat(int channel, EnaFreqResultFormatE format)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FORM " + format);
        }

        /// <summary>
        /// Subparameter for the transformation state.
        /// </summary>
        public void SetTransformationTimeState(int channel, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":CALC" + channel + ":SEL:TRAN:TIME:STAT ON");
            else
                SendCommand(":CALC" + channel + ":SEL:TRAN:TIME:STAT OFF");
        }

        /// <summary>
        /// Sets the conversion state to ON / OFF
        /// </summary>
        public void SetConversionState(int channel, bool enable)
        {
            if (!Connected)
                return;
            if (enable)
                SendCommand(":CALC" + channel + ":SEL:CONV:STAT ON");
            else
                SendCommand(":CALC" + channel + ":SEL:CONV:STAT OFF");
        }

        /// <summary>
        /// Displays the measurement results on the instrument display
        /// </summary>
        public void SetDisplayEnable(bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":DISP:ENAB ON");
            else
                SendCommand(":DISP:ENAB OFF");
        }

        /// <summary>
        /// Specifies the trigger mode for a channel and puts the analyzer into the appropriate trigger state.
        /// </summary>
        public void SetInitiateChannel(int channel, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":INIT" + channel + ":CONT ON");
            else
                SendCommand(":INIT" + channel + ":CONT OFF");

            // This blocks until the trigger-mode change has taken effect, up to 6 s.
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Selects which event (bus, external, internal) will trigger analyzer data acquisition.
        /// </summary>
        public void SetTriggerSource(EnaTriggerSourceE source)
        {

            if (!Connected)
                return;

            SendCommand(":TRIG:SEQ:SOUR " + source);
        }

        /// <summary>
        /// Takes one trigger.
        /// </summary>
        public void SetSingleTrigger()
        {
            if (!Connected)
                return;

            SendCommand(":TRIG:SEQ:SING");

            // A single sweep can take much longer than a settings change, so it gets a 30 s wait.
            WaitForOperationComplete(30000);
        }

        /// <summary>
        /// Sets the trace data as memory data.
        /// </summary>
        /// <param name="channel">the channel to set data</param>
        /// <param name="trace">the trace to set data</param>
        /// <param name="data">the data</param>
        public void SetTraceData(int channel, int trace, double[] data)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":DATA:FDAT " + ArrayToCommaBlock(data));
        }

        /// <summary>
        /// Converts an array of data to a comma seperated string
        /// </summary>
        public string ArrayToCommaBlock(double[] array)
        {
            StringBuilder sb = new StringBuilder();
            // Every element but the last gets a trailing comma. Example: {1, 2.5, 3} becomes
            // "1,2.5,3". An empty array throws on the last-element access, and numbers are
            // formatted in the invariant culture, which the instrument reads.
            for (int i = 0; i < array.Length - 1; i++)
                sb = sb.Append(array[i].ToString(CultureInfo.InvariantCulture) + ",");

            sb.Append(array[array.Length - 1].ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        /// <summary>
        /// Gets the trace data from the current measurement
        /// </summary>
        public double[] GetTraceData(int channel, int trace)
        {
            if (!Connected)
                return null;

            // The large buffer size lets long traces arrive in one read.
            string res = QueryString(":CALC" + channel + ":TRAC" + trace + ":DATA:FDAT?", 440044);
            return CommaBlockToArray1Dim(res);
        }

        /// <summary>
        /// Converts a string to a two-dimensional matrix
        /// </summary>
        private double[,] CommaBlockToArray(string res)
        {
            string[] fields = res.Split(',');

            // Values are taken as (row 0, row 1) pairs from consecutive fields. Example: "1,2,3,4"
            // gives [[1,3],[2,4]]. An odd field count makes fields[i+1] run past the end.
            double[,] matrix = new double[2, fields.Length / 2];

            for (int i = 0; i < fields.Length; i += 2)
            {
                matrix[0, i / 2] = double.Parse(fields[i], CultureInfo.InvariantCulture);
                matrix[1, i / 2] = double.Parse(fields[i + 1], CultureInfo.InvariantCulture);
            }
            return matrix;
        }

        /// <summary>
        /// Converts a string to a one-dimensional array
        /// </summary>
        protected double[] CommaBlockToArray1Dim(string res)
        {
            // Each comma-separated field is parsed with the invariant culture. An empty reply
            // yields one empty field, and double.Parse fails on it.
            string[] fields = res.Split(',');
            double[] array = new double[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                array[i] = double.Parse(fields[i], CultureInfo.InvariantCulture);
            }
            return array;

        }

        /// <summary>
        /// Sets the marker to the desired X value.
        /// </summary>
        /// <param name="trace">the trace in which to place the marker</param>
        public void SetMarkerValueX(int channel, int trace, int marker, double value)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":X " + value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Queries the X value of the marker.
        /// </summary>
        public double GetMarkerValueX(int channel, int trace, int marker)
        {
            if (!Connected)
                return 0;

            return QueryDouble("Marker X Value", ":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":X?");
        }

        /// <summary>
        /// Gets the Y value of the marker.
        /// </summary>
        public double[] GetMarkerValueY(int channel, int trace, int marker)
        {
            // When offline, this returns a zeroed pair in place of the two values the query would
            // give.
            if (!Connected)
                return new double[2];

            string yvalue = QueryString(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":Y?");
            return CommaBlockToArray1Dim(yvalue);
        }

        /// <summary>
        /// Toggles the state of marker
        /// </summary>
        public void SetMarkerState(int channel, int trace, int marker, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":STAT ON");
            else
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":STAT OFF");
        }

        /// <summary>
        /// Updates the visible pass controls, annotation, status bay, and softkeys. Use this command in conjunction with OPC? to wait until new measurements have completed before updating the display.
        /// </summary>
        public void SetDisplayUpdate()
        {
            if (!Connected)
                return;

            SendCommand(":DISP:UPD:IMM");
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Sets the active channel
        /// </summary>
        public void SetActiveChannel(int channel)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":ACT");
        }

        /// <summary>
        /// Sets the activemarker
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="trace"></param>
        /// <param name="marker"></param>
        public void SetMarkerActive(int channel, int trace, int marker)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":ACT");
        }


        /// <summary>
        /// Toggles the display between the measurement window and multiple windows.
        /// </summary>
        public void SetChannelMax(bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":DISP:MAX ON");
            else
                SendCommand(":DISP:MAX OFF");

            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Gets the X-axis (frequency or time) values of the stimulus data for the measured channel.
        /// </summary>
        public double[] GetChannelFrequency(int channel)
        {

            if (!Connected)
                return null;

            string res = QueryString(":SENS" + channel + ":FREQ:DATA?");
            return CommaBlockToArray1Dim(res);
        }

        /// <summary>
        /// Query the minimum frequency of the instrument
        /// </summary>
        public double GetInstrumentMinFrequency()
        {
            // When offline, this returns a fixed default of 300 kHz instead of querying.
            if (!Connected)
                return 300000.0;

            return QueryDouble("Instrument Minimum Frequency", ":SERV:SWE:FREQ:MIN?");
        }

        /// <summary>
        /// Query the maximum frequency of the instrument
        /// </summary>
        public double GetInstrumentMaxFrequency()
        {
            // When offline, this returns a fixed default of 20 GHz.
            if (!Connected)
                return 20000000000.0;

            return QueryDouble("Instrument Maximum Frequency", ":SERV:SWE:FREQ:MAX?");
        }


        /// <summary>
        /// Controls splitting of windows/traces on the ENA display
        /// </summary>
        public void SetDisplaySplit(EnaSplitModeE split)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:SPL " + split);
        }


        /// <summary>
        /// Controls splitting of traces within the channel
        /// </summary>
        public void SetChannelSplit(int channel, EnaSplitModeE split)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":SPL " + split);
        }

        /// <summary>
        /// The resolution bandwidth of the intermediate frequency (IF) filter. This lets you change the sweep speed and the measurement noise floor. The instrument's auto-sweep time rules sets the sweep speed to an optimum rate compatible with the selected resolution.
        /// </summary>
        /// <param name="resolution">the resolution in hertz</param>
        public void SetBandwidthResolution(int channel, double resolution)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":BAND:RES " + resolution.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Query the resolution bandwidth of the intermediate frequency (IF) filter.
        /// </summary>
        public double GetBandwidthResolution(int channel)
        {
            // When offline, this returns a fixed default of 70 kHz.
            if (!Connected)
                return 70000.0;

            return QueryDouble("Bandwidth Resolution", ":SENS" + channel + ":BAND:RES?");
        }


        /// <summary>
        /// Sets the output power directly to the instrument not interpolated etc.
        /// </summary>
        public void SetPowerLevel(int channel, int power)
        {
            if (!Connected)
                return;

            SendCommand(":SOUR" + channel + ":POW:LEV:IMM:AMPL " + power);
        }


        /// <summary>
        /// Sets the fixture simulator state
        /// </summary>
        public void SetFSimulatorState(int channel, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":CALC" + channel + ":FSIM:STAT ON");
            else
                SendCommand(":CALC" + channel + ":FSIM:STAT OFF");
        }

        /// <summary>
        /// Sets the fixture simulator balance state of a trace
        /// </summary>
        public void SetFSimulatorBalanceState(int channel, int trace, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":CALC" + channel + ":FSIM:BAL:PAR" + trace + ":STAT ON");
            else
                SendCommand(":CALC" + channel + ":FSIM:BAL:PAR" + trace + ":STAT OFF");
        }

        /// <summary>
        /// Sets the balance device type of the fixture simulator
        /// </summary>
        public void SetFSimulatorBalanceDevice(int channel, EnaBalanceDeviceE device)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:BAL:DEV " + device);
        }

        /// <summary>
        /// Sets the 4-port balanced topology
        /// </summary>
        public void SetFSimulatorBalancedTopology(int channel, double[] ports)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:BAL:TOP:BBAL " + ArrayToCommaBlock(ports));
        }

        /// <summary>
        /// Sets the single-ended/balanced topology
        /// </summary>
        public void SetFSimulatorSBalancedTopology(int channel, double[] ports)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:BAL:TOP:SBAL " + ArrayToCommaBlock(ports));
        }

        /// <summary>
        /// Specifies the net list for the selected single-ended port
        /// </summary>
        public void SetFSimulatorBalancedTopologyState(int channel, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":FSIM:BAL:TOP:PROP:STAT ON");
            else
                SendCommand(":CALC" + channel + ":FSIM:BAL:TOP:PROP:STAT OFF");
        }

        /// <summary>
        /// Toggles the state of impedance conversion.
        /// </summary>
        public void SetZConversionState(int channel, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":FSIM:SEND:ZCON:STAT ON");
            else
                SendCommand(":CALC" + channel + ":FSIM:SEND:ZCON:STAT OFF");
        }

        /// <summary>
        /// Sets the real impedance that the analyzer converts to for the given port.
        /// </summary>
        public void SetZConversionRealImp(int channel, int port, double impedance)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:SEND:ZCON:PORT" + port + ":REAL " + impedance.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the measured frequency parameter of the trace
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="trace"></param>
        /// <param name="param"></param>
        public void SetFrequencyParam(int channel, int trace, EnaFrequencyParamE param)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:BAL:PAR" + trace + ":BBAL:DEF " + param);
        }

        /// <summary>
        /// Sets the measured frequency parameter of the trace
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="trace"></param>
        /// <param name="param"></param>
        public void SetFrequencySEBalancedParam(int channel, int trace, EnaFrequencySEBalancedParamE param)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:BAL:PAR" + trace + ":SBAL:DEF " + param);
        }

        /// <summary>
        /// Sets the trace format
        /// </summary>
        public void SetResultFormat(int channel, int trace, EnaFreqResultFormatE format)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":FORM " + format);
        }

        /// <summary>
        /// Sets the value of the reference line of the trace.
        /// </summary>
        public void SetRefDivisionLine(int channel, int trace, double line)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":TRAC" + trace + ":Y:SCAL:RLEV " + line.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the vertical scale per division. This has the same effect as changing the scale value using the Trace Properties dialog box. 
        /// </summary>
        public void SetScaleDivision(int channel, int trace, double division)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":TRAC" + trace + ":Y:SCAL:PDIV " + division.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the position of the reference line on the graticule and displays it at the position. This has the same effect as dragging the trace away from the center of the graticule.
        /// </summary>
        public void SetRefPosition(int channel, int trace, long position)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":TRAC" + trace + ":Y:SCAL:RPOS " + position);
        }

        /// <summary>
        /// Sets the number of displayed graticule divisions (1-40)
        /// </summary>
        public void SetNumberDivisions(int channel, int divisions)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":Y:DIV " + divisions);
        }

        /// <summary>
        /// Turns ON or OFF the beeping sound that occurs when an error message is sent and when the instrument passes or fails a limit test.  
        /// </summary>
        public void SetBeeperWarningState(bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":SYST:BEEP:WARN:STAT ON");
            else
                SendCommand(":SYST:BEEP:WARN:STAT OFF");
        }

        /// <summary>
        /// Turns ON or OFF the beep that occurs when a sweep or averaging operation is complete.
        /// </summary>
        public void SetBeeperCompleteState(bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":SYST:BEEP:COMP:STAT ON");
            else
                SendCommand(":SYST:BEEP:COMP:STAT OFF");
        }

        /// <summary>
        /// Toggles the limit test function
        /// </summary>
        public void SetLimitTestState(int channel, int trace, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":LIM:STAT ON");
            else
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":LIM:STAT OFF");
        }

        /// <summary>
        /// Perform an Ecal if the N4431B is present ,and characterize all the ports.
        /// </summary>
        public void ECalFrequency(int channel, double[] eports)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:ECAL:SOLT4 " + ArrayToCommaBlock(eports));
        }

        /// <summary>
        /// Sets the port extension state to on or off
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="enable"></param>
        public void SetPortExtensionState(int channel, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":SENS" + channel + ":CORR:EXT:STAT ON");
            else
                SendCommand(":SENS" + channel + ":CORR:EXT:STAT OFF");
        }

        /// <summary>
        /// Sets the automatic port extension configuration.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="config"></param>
        public void SetAutoPortExtensionConfig(int channel, EnaAutoPortExtensionConfigE config)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:EXT:AUTO:CONF " + config);
        }

        /// <summary>
        /// Toggles automatic port extension on and off
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="port"></param>
        /// <param name="enable"></param>
        public void SetAutoPortExtensionStatus(int channel, int port, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":SENS" + channel + ":CORR:EXT:AUTO:PORT" + port + " ON");
            else
                SendCommand(":SENS" + channel + ":CORR:EXT:AUTO:PORT" + port + " OFF");
        }

        /// <summary>
        /// Sets the automatic port extension measurements.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="meas"></param>
        public void SetAutoPortExtensionMeas(int channel, EnaAutoPortExtensionMeasE meas)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:EXT:AUTO:MEAS " + meas);
        }

        /// <summary>
        /// Queries the PortExtesionValue
        /// </summary>
        public double GetPortExtesionValue(int channel, int port)
        {
            if (!Connected)
                return 0;

            return QueryDouble("Port Extension", ":SENS" + channel + ":CORR:EXT:PORT" + port + ":TIME?");
        }
        /// <summary>
        /// Selects a response thru calibration between the given ports and measures the thru standard.
        /// </summary>
        public void FreqThruCal(int channel, int portIn, int portOut)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:METH:RESP:THRU " + portIn + "," + portOut);
            SendCommand(":SENS" + channel + ":CORR:COLL:THRU " + portIn + "," + portOut);
        }

        /// <summary>
        /// Calculates and saves the calibration coefficients from the measured standards
        /// </summary>
        public void FreqThruCalSave(int channel)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:SAVE");
        }

        /// <summary>
        /// Turn the limit line display on or off.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="trace"></param>
        public void SetLimitLineDisplayState(int channel, int trace, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":LIM:DISP:STAT ON");
            else
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":LIM:DISP:STAT OFF");
        }

        /// <summary>
        /// Turns the fail sign display on or off.
        /// </summary>
        /// <param name="enable"></param>
        public void SetFailSignStatus(bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":DISP:FSIG ON");
            else
                SendCommand(":DISP:FSIG OFF");
        }

        /// <summary>
        /// Sets the mask limit of the measured data.
        /// </summary>
        public void SetMaskLimit(int channel, int trace, double[] data)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":LIM:DATA " + ArrayToCommaBlock(data));
        }


        /// <summary>
        /// Gets the mask limit of the measured data
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="trace"></param>
        /// <returns></returns>
        public double[,] GetMaskLimit(int channel, int trace)
        {
            if (!Connected)
                return null;

            string res = QueryString(":CALC" + channel + ":TRAC" + trace + ":LIM:DATA?");
            // The first field is the number of limit segments, and five values follow per segment.
            // Example: "2,a,b,c,d,e,f,g,h,i,j" fills a 5x2 matrix, with column 0 = a..e and column
            // 1 = f..j. A count of 0 gives an empty 5x0 matrix.
            string[] fields = res.Split(',');
            int length = int.Parse(fields[0]);

            double[,] matrix = new double[5, length];

            for (int i = 0; i < length; i++)
            {
                matrix[0, i] = double.Parse(fields[i * 5 + 1], CultureInfo.InvariantCulture);
                matrix[1, i] = double.Parse(fields[i * 5 + 2], CultureInfo.InvariantCulture);
                matrix[2, i] = double.Parse(fields[i * 5 + 3], CultureInfo.InvariantCulture);
                matrix[3, i] = double.Parse(fields[i * 5 + 4], CultureInfo.InvariantCulture);
                matrix[4, i] = double.Parse(fields[i * 5 + 5], CultureInfo.InvariantCulture);
            }
            return matrix;
        }

        /// <summary>
        /// Reads the result of the limit test. The instrument returns 1 for fail and 0 for pass; this method returns true on pass.  
        /// </summary>
        public bool GetLimitTestResult(int channel, int trace)
        {
            // The instrument reports 1 for fail. Any other value, including 0, counts as pass.
            // This query is sent even when offline, because there is no Connected guard.
            if (QueryInt("Limit Test Result", ":CALC" + channel + ":TRAC" + trace + ":LIM:FAIL?") == 1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Gets the limit test report of a given trace
        /// </summary>
        public double[] GetLimitPoints(int channel, int trace)
        {
            if (!Connected)
                return null;

            // Reports cover every point, so a large read buffer is given.
            string res = QueryString(":CALC" + channel + ":TRAC" + trace + ":LIM:REP:ALL?", 300000);
            return CommaBlockToArray1Dim(res);
        }

        /// <summary>
        /// Gets an image to display the results of a given trace
        /// </summary>
        /// <param name="channel">the channel of the trace</param>
        /// <param name="name">the name of the png file</param>
        /// <returns></returns>
        public Image GetTraceImage(int channel, int trace, string name)
        {
            if (!Connected)
                return null;
            // The target window is maximized, the trace selected and the softkeys hidden before
            // the screen is saved, so the image shows only that trace. The display state is
            // restored after the transfer. If anything throws before that, the instrument stays
            // maximized with the softkeys hidden.
            SendCommand(":DISP:WIND" + channel + ":ACT");
            SendCommand(":DISP:MAX ON");
            SendCommand(":CALC" + channel + ":PAR" + trace + ":SEL");
            SendCommand(":DISP:WIND" + channel + ":MAX ON");
            SendCommand(":DISP:SKEY:STAT OFF");
            SendCommand(":MMEM:STOR:IMAG \"" + name + ".png\"");

            // The image is stored on the instrument first and then read back as a binary block
            // under the same name with ".png" appended.
            byte[] response = QueryUInt8Array("Transfer Image", ":MMEM:TRAN? \"" + name + ".png\"");
            MemoryStream ms = new MemoryStream(response);

            // Image.FromStream expects its stream to stay open while the image is in use, so the
            // stream is left open for the returned image.
            Image img = Image.FromStream(ms);
            SendCommand(":DISP:SKEY:STAT ON");
            SendCommand(":DISP:WIND" + channel + ":MAX OFF");
            SendCommand(":DISP:MAX OFF");
            return img;
        }

        /// <summary>
        /// Gets an image to display the results of a given channel
        /// </summary>
        /// <param name="channel">the channel of the trace</param>
        /// <param name="name">the name of the png file</param>
        /// <returns></returns>
        public Image GetChannelImage(int channel, string name)
        {
            if (!Connected)
                return null;

            SendCommand(":DISP:WIND" + channel + ":ACT");
            SendCommand(":DISP:MAX ON");
            SendCommand(":DISP:SKEY:STAT OFF");
            SendCommand(":MMEM:STOR:IMAG \"" + name + ".png\"");

            byte[] response = QueryUInt8Array("Transfer Image", ":MMEM:TRAN? \"" + name + ".png\"");
            MemoryStream ms = new MemoryStream(response);

            Image img = Image.FromStream(ms);
            SendCommand(":DISP:SKEY:STAT ON");
            SendCommand(":DISP:MAX OFF");
            return img;
        }

        /// <summary>
        /// Takes the trace and transfers it from the instrumentt to a computer
        /// </summary>
        /// <param name="channel">the channel of the trace</param>
        /// <param name="ENApath">path on the instrument where the image file is stored</param>
        /// <param name="PCpath">path to store the image on the PC</param>
        /// <param name="name">the name of the image file</param>
        /// <returns></returns>
        public Image TransferImageToPC(int channel, string ENApath, string PCpath, string name)
        {
            if (!Connected)
                return null;
            SendCommand(":DISP:WIND" + channel + ":ACT");
            SendCommand(":DISP:MAX ON");
            SendCommand(":DISP:SKEY:STAT OFF");

            // This pause gives the display time to redraw in maximized form before the screen is
            // captured.
            Thread.Sleep(2000);
            SendCommand(":MMEM:STOR:IMAG \"" + ENApath + name + "\"");

            byte[] response = QueryUInt8Array("Transfer Image", ":MMEM:TRAN? \"" + ENApath + name + "\"");
            MemoryStream ms = new MemoryStream(response);

            Image img = Image.FromStream(ms);

            // The PC path and the name are joined by plain concatenation, so PCpath must end with
            // a separator.
            img.Save(PCpath + name);

            SendCommand(":DISP:SKEY:STAT ON");
            SendCommand(":DISP:MAX OFF");
            // The capture file is removed from the instrument once it has been copied to the PC.
            SendCommand(":MMEM:DEL \"" + ENApath + name + "\"");
            return img;
        }

        /// <summary>
        /// Set the timeout for a sent command in order to wait for an operation complete
        /// </summary>
        /// <param name="timeoutMs">the new timeout in milliseconds</param>
        protected void WaitForOperationComplete(int timeoutMs)
        {
            // The session timeout is raised only for the *OPC? query, which blocks until the
            // instrument finishes pending work. The finally block restores the original timeout
            // even if the query times out and throws.
            TimeSpan org = TimeOut;
            TimeOut = TimeSpan.FromMilliseconds(timeoutMs);
            try
            {
                QueryInt("Operation Complete Command", "*OPC?");
            }
            finally
            {
                TimeOut = org;
            }
        }

        #endregion

        #region Added
        /// <summary>
        /// Gets the instrument model, serial number, build date, and firmware revision.
        /// </summary>
        public string GetProductInfo()
        {
            if (!Connected)
                return null;

            return QueryString("*IDN?");
        }

        /// <summary>
        /// Returns a string identifier for which options are installed on the currently selected instrument.
        /// </summary>
        public string GetOptionsInstalled()
        {
            if (!Connected)
                return null;
            return QueryString("*OPT?");

        }

        /// <summary>
        /// Turns error correction of the channel on or off
        /// </summary>
        /// <param name="state">true to turn error correction on, false to turn it off</param>
        public void SetCorrectionState(int channel, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":SENS" + channel + ":CORR:STAT ON");
            else
                SendCommand(":SENS" + channel + ":CORR:STAT OFF");
        }

        /// <summary>
        /// Toggles search range state ON and OFF
        /// </summary>
        public void SetMarkerSearchRangeState(int channel, bool enable)
        {
            if (!Connected)
                return;

            if (enable)
                SendCommand(":CALC" + channel + ":MARK:FUNC:DOM ON");
            else
                SendCommand(":CALC" + channel + ":MARK:FUNC:DOM OFF");
        }

        /// <summary>
        /// Sets the start and stop frequency (or time) for a peak search range
        /// </summary>
        public void SetMarkerSearchRangeValues(int channel, double start, double stop)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":MARK:FUNC:DOM:STAR " + start.ToString(CultureInfo.InvariantCulture));
            SendCommand(":CALC" + channel + ":MARK:FUNC:DOM:STOP " + stop.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Selects the measurement or trace
        /// </summary>
        public void SelectTrace(int channel, int trace)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":PAR" + trace + ":SEL");
        }

        /// <summary>
        /// Sets the behavior of the marker search
        /// </summary>
        public void SetMarkerSearchType(int channel, int trace, int marker, EnaMarkerSearchTypeE type)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":FUNC:TYPE " + type);
        }

        /// <summary>
        /// Sets the target value for the marker search.
        /// </summary>
        public void SetMarkerTargetValue(int channel, int trace, int marker, double value)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":FUNC:TARG " + value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the slope of a transition search.
        /// </summary>
        public void SetMarkerSearchTransition(int channel, int trace, int marker, EnaMarkerSearchTransitionE type)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":FUNC:TTR " + type);
        }

        /// <summary>
        /// Toggles marker tracking ON and OFF
        /// </summary>
        public void SetMarkerTracking(int channel, int trace, int marker, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":FUNC:TRAC ON");
            else
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":FUNC:TRAC OFF");
        }

        /// <summary>
        /// Setting state to true couples the markers of all traces.
        /// </summary>
        public void SetMarkerCoupleState(int channel, int trace, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK:COUP ON");
            else
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK:COUP OFF");
        }

        /// <summary>
        /// Setting state to true indicated that all the markers are visible.
        /// </summary>
        public void SetMarkersVisible(int channel, bool state)
        {
            if (!Connected)
                return;

            // The sense is inverted: a visible state turns single-marker annotation off, and a
            // hidden state turns it on.
            if (!state)
                SendCommand(":DISP:WIND" + channel + ":ANN:MARK:SING ON");
            else
                SendCommand(":DISP:WIND" + channel + ":ANN:MARK:SING OFF");
        }

        /// <summary>
        /// Executes the search after the search type is defined.
        /// </summary>
        public void ExecuteMarkerSearch(int channel, int trace, int marker)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":MARK" + marker + ":FUNC:EXEC");
        }

        /// <summary>
        /// Turns the equation editor on or off.
        /// </summary>
        public void SetEquationEditorState(int channel, int trace, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":EQU:STATE ON");
            else
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":EQU:STATE OFF");
        }

        /// <summary>
        /// Sends the equation to measure in the equation editor.
        /// </summary>
        public void SetEquationEditorText(int channel, int trace, string text)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":EQU:TEXT \"" + text + "\"");
        }

        /// <summary>
        /// Queries the start wavetime
        /// </summary>
        public double GetTimeStart(int channel, int trace)
        {
            // This query runs without a Connected guard, so it is sent even when offline.
            return QueryDouble("Time Start", ":CALC" + channel + ":TRAC" + trace + ":TRAN:TIME:STAR?");
        }

        /// <summary>
        /// Queries the stop wavetime
        /// </summary>
        public double GetTimeStop(int channel, int trace)
        {
            return QueryDouble("Time Stop", ":CALC" + channel + ":TRAC" + trace + ":TRAN:TIME:STOP?");
        }

        /// <summary>
        /// Sets the time start of the transformation
        /// </summary>
        public void SetTimeStart(int channel, int trace, double start)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":TRAN:TIME:STAR " + start.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the time stop of the transformation
        /// </summary>
        public void SetTimeStop(int channel, int trace, double stop)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":TRAC" + trace + ":TRAN:TIME:STOP " + stop.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the X-axis values of the stimulus for transformation 
        /// </summary>
        public double[] GetChannelTime(int channel, int trace)
        {
            if (!Connected)
                return null;
            // Time points are interpolated linearly between the transform start and stop. Example:
            // start 0, stop 4 ns, 5 points gives 0, 1, 2, 3, 4 ns. With one point the divisor is
            // kept at 1, which gives the start time.
            double timeStart = GetTimeStart(channel, trace);
            double timeStop = GetTimeStop(channel, trace);
            int npoints = GetPointCount(channel);
            double[] arrPoints = new double[npoints];
            for (int i = 0; i < npoints; i++) { arrPoints[i] = ((timeStop - timeStart) * i) / Math.Max(npoints - 1, 1) + timeStart; }
            return arrPoints;
        }

        #endregion

        #region Calibration

        /// <summary>
        /// Saves the current calibration data
        /// </summary>
        /// <param name="filename">name of the calibration file</param>
        public void SaveCalibration(string pathOnEna, string filename)
        {
            if (!Connected)
                return;

            // make sure directory is created:
            CreateDirectory(pathOnEna);

            // Select type of state to be saved.
            SendCommand(":MMEM:STOR:STYP CSTate");

            // Store calibration settings to .cst file in a desired location.
            SendCommand(":MMEM:STOR:STAT \"" + Path.Combine(pathOnEna, filename) + "\"");
        }

        /// <summary>
        /// Loads the current calibration data from a file
        /// </summary>
        /// <param name="filename">name of the calibration file</param>
        public void LoadCalibration(string pathOnEna, string filename)
        {
            if (!Connected)
                return;

            // Load calibration settings to .cst file from a desired location.

            SendCommand(":MMEM:LOAD:STAT \"" + Path.Combine(pathOnEna, filename) + "\"");

            // Loading a state file may take several seconds, so the method waits up to 4 s for
            // completion.
            WaitForOperationComplete(4000);
        }

        #endregion

        #region De-embedding

        /// <summary>
        /// Toggles the use of de-embedding state of a port on and off
        /// </summary>
        public void SetDeEmbeddingState(int channel, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":FSIM:SEND:DEEM:STAT ON");
            else
                SendCommand(":CALC" + channel + ":FSIM:SEND:DEEM:STAT OFF");
        }

        /// <summary>
        /// Loads the deembedding network data from the specified file
        /// </summary>
        /// <param name="path">the path to the folder on the instrument</param>
        /// <param name="file">the name of the file</param>
        /// <param name="channel">the channel to load de-embedding on</param>
        /// <param name="port">the port to load de-embedding on</param>
        public void LoadDeEmbeddingFile(int channel, int port, string path, string file)
        {
            if (!Connected)
                return;
            try
            {
                // The file is assigned first and the port is then switched to the user network,
                // which makes that port use the file that was just set.
                SendCommand(":CALC" + channel + ":FSIM:SEND:DEEM:PORT" + port + ":USER:FIL \"" + Path.Combine(path, file) + "\"");
                SendCommand(":CALC" + channel + ":FSIM:SEND:DEEM:PORT" + port + " USER");
            }
            catch (Exception e) { throw new Exception("Failed to read file '" + file + "'", e); }
        }

        /// <summary>
        /// Loads the DE-EMBEDDING network data for S-Parameters (4 ports) from the specified file
        /// </summary>
        /// <param name="path">the path to the folder on the instrument</param>
        /// <param name="file">the name of the file</param>
        /// <param name="port">the port to load the de-embedding network file on</param>
        public void LoadDeEmbeddingDiffFile(int channel, int port, string path, string file)
        {
            if (!Connected)
                return;
            // No channel is included in this command, so the channel argument is not used.
            try { SendCommand(":CALC:EMB:S4P:DIFF" + port + ":FIL \"" + Path.Combine(path, file) + "\""); }
            catch (Exception e) { throw new Exception("Failed to read file '" + file + "'", e); }
        }

        /// <summary>
        /// Sets the network topology
        /// </summary>
        /// <param name="topology">type of topology</param>
        public void SetFSimDeEmbeddingTopology(int channel, EnaEmbedTopologyE topology)
        {
            if (!Connected)
                return;
            SendCommand(":CALC" + channel + ":FSIM:EMB:TYPE " + topology);
        }

        /// <summary>
        /// Sets the network type applied
        /// </summary>
        /// <param name="type">the type.</param>
        /// <param name="network">select between network 1 or 2 (when four port device)</param>
        public void SetFSimDeEmbeddingNetworkType(int channel, int network, EnaNetworkTypeE type)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:EMB:NETW" + network + ":TYPE " + type);
        }

        /// <summary>
        /// Toggles the use of de-embedding state of a port on and off
        /// </summary>
        public void SetFSimDeEmbeddingState(int channel, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":FSIM:EMB:STAT ON");
            else
                SendCommand(":CALC" + channel + ":FSIM:EMB:STAT OFF");
        }

        /// <summary>
        /// Loads a file onto the instrument and uses it as the de-embedded network
        /// </summary>
        /// <param name="network">select between network 1 or 2 (when four port device)</param>
        /// <param name="path">path on ENA to file</param>
        /// <param name="file">the name of the file</param>
        public void SetFSimDeEmbeddingNetworkFile(int channel, int network, string path, string file)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:EMB:NETW" + network + ":FIL \"" + Path.Combine(path, file) + "\"");
        }

        /// <summary>
        /// Sets the s2p file format
        /// </summary>
        /// <param name="format">the wanted file format</param>
        public void SetDeEmbeddingFormat(int channel, EnaDeEmbeddingFormatE format)
        {
            if (!Connected)
                return;

            // The SNP store commands act on the active channel, so the window is activated first.
            SendCommand(":DISP:WIND" + channel + ":ACT");
            SendCommand(":MMEM:STOR:SNP:FORM " + format);
        }

        /// <summary>
        /// Sets the ports for the selected S2P (Touchstone) file format
        /// </summary>
        public void SetDeEmbeddingPorts(int channel, int portIn, int portOut)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":ACT");
            SendCommand(":MMEM:STOR:SNP:TYPE:S2P " + portIn + "," + portOut);
        }

        /// <summary>
        /// Saves the de-embedding data to a file
        /// </summary>
        /// <param name="file">The file name may include a full directory path or may be only the file name.</param>
        /// <param name="path">the path to the folder on the instrument</param>
        public void SaveDeEmbeddingFile(int channel, string path, string file)
        {
            if (!Connected)
                return;

            SendCommand(":DISP:WIND" + channel + ":ACT");
            // This delay gives the channel activation time to take effect before the SNP file is
            // stored.
            Thread.Sleep(3000);
            SendCommand(":MMEM:STOR:SNP \"" + Path.Combine(path, file) + "\"");
        }

        /// <summary>
        /// Toggles the port matching state on and off
        /// </summary>
        /// <param name="state">on = true and off = false.</param>
        public void SetPortMatchingState(int channel, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":FSIM:SEND:PMC:STAT ON");
            else
                SendCommand(":CALC" + channel + ":FSIM:SEND:PMC:STAT OFF");
        }

        /// <summary>
        /// Sets the matching type for an ENA port
        /// </summary>
        /// <param name="type">matching type</param>
        public void SetPortMatchingType(int channel, int port, EnaPortMatchingTypeE type)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:SEND:PMC:PORT" + port + " " + type);
        }

        /// <summary>
        /// Loads the port matching network from a file
        /// </summary>
        /// <param name="path">the path to the folder on the instrument</param>
        /// <param name="file">the name of the file</param>
        public void LoadPortMatchingFile(int channel, int port, string path, string file)
        {
            if (!Connected)
                return;

            SendCommand(":CALC" + channel + ":FSIM:SEND:PMC:PORT" + port + ":USER:FIL \"" + Path.Combine(path, file) + "\"");
        }
        #endregion

        #region PCtransfer

        /// <summary>  
        /// Transfer file from network analyzer to computer controller.   
        /// </summary>  
        /// <param name="file">File string including path to be transferred.</param>  
        /// <param name="pathEna">path to the relevant directory on the instrument</param>
        /// <param name="pathPC">path to the relevant directory on the computer</param>
        public bool TransferFileToPC(string pathEna, string pathPC, string file)
        {
            // Offline calls report success without writing anything.
            if (!Connected) return true;
            try
            {
                // The file is read from the instrument before the PC directory is created, so a
                // failed transfer leaves no empty folder behind.
                byte[] filedata = QueryUInt8Array("Transfer File", ":MMEM:TRAN? \"" + Path.Combine(pathEna, file) + "\"");
                Directory.CreateDirectory(pathPC);
                using (FileStream _stream = File.Create(Path.Combine(pathPC, file)))
                    for (int i = 0; i < filedata.Length; i++)
                    { _stream.WriteByte(filedata[i]); }
            }
            catch (Exception e)
            {
                // The exception is rethrown with the same message and the original as inner
                // exception, so the caller sees one exception type.
                throw new Exception(e.Message, e);
            }
            return true;
        }

        /// <summary>   
        /// Transfer file from computer controller to network analyzer.  
        /// </summary>  
        /// <param name="pathPC">path to the directory on the PC</param>
        /// <param name="pathEna">path to store file on the ENA</param>
        /// <param name="name">name of file</param>
        public void TransferFileToENA(string pathPC, string pathEna, string name)
        {
            if (!Connected)
                return;
            try
            {
                // The catalog reply is searched as plain text for the upper-case name. Because
                // this is a substring test, a longer file whose name contains this one also
                // triggers the delete. An existing file is deleted first so that the transfer
                // writes a fresh copy.
                if (GetDirectoryInfo(pathEna).Contains(name.ToUpper()))
                {
                    SendCommand(":MMEM:DEL \"" + Path.Combine(pathEna, name) + "\"");
                }
                byte[] filedata = File.ReadAllBytes(Path.Combine(pathPC, name));
                SendBlock(":MMEM:TRAN \"" + Path.Combine(pathEna, name) + "\",", filedata);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Gets info about the files in the given path
        /// </summary>
        /// <param name="path">path on VNA to read</param>
        /// <returns></returns>
        public string GetDirectoryInfo(string path)
        {
            // When not connected, the method returns the same "0,0" reply that CreateDirectory
            // treats as an absent path. CreateDirectory itself returns early when offline, though.
            if (!Connected)
                return "\"0,0\"";

            return QueryString(":MMEMory:CAT? \"" + path + "\"");
        }

        /// <summary>
        /// Creates a directory on the vector network analyzer
        /// </summary>
        /// <param name="path">the path to be created</param>
        public void CreateDirectory(string path)
        {
            if (!Connected)
                return;
            // A catalog reply of "0,0" is taken to mean that the path is absent. Only in that case
            // is the path built up one level at a time, so that each missing parent exists before
            // its child is created.
            if (GetDirectoryInfo(path) == "\"0,0\"")
            {
                // Example: "D:\a\b" splits into {"D:", "a", "b"}. The prefixes "D:\", "D:\a\" and
                // "D:\a\b\" are then each checked and created if missing. Empty entries from
                // doubled or trailing backslashes are dropped.
                string[] pathLevels = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder currentPath = new StringBuilder();
                for (int i = 0; i < pathLevels.Length; i++)
                {
                    currentPath.Append(pathLevels[i] + @"\");
                    if (GetDirectoryInfo(currentPath.ToString()) == "\"0,0\"")
                    {
                        SendCommand(":MMEM:MDIR \"" + currentPath + "\"");
                    }
                }
            }
            return;
        }

        #endregion

        #region Statistics Command

        /// <summary>
        /// Toggles the statistics state to ON or OFF.
        /// </summary>
        public void SetStatisticsState(int channel, int trace, bool state)
        {
            if (!Connected)
                return;

            if (state)
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":MST ON");
            else
                SendCommand(":CALC" + channel + ":TRAC" + trace + ":MST OFF");
        }

        /// <summary>
        /// Obtains statistical data from the current data trace. When statistics are turned on, the returned value is the mean, standard deviation, and peak-to-peak of the mean value of the data points in the current trace. 
        /// To increase the accuracy of the statistical data, turn on averaging. With averaging off, the statistics apply only to the current trace, and the standard deviation is zero.  
        /// </summary>
        public double[] GetStatisticsData(int channel, int trace)
        {
            if (!Connected)
                return null;
            string res = QueryString(":CALC" + channel + ":TRAC" + trace + ":MST:DATA?");
            return CommaBlockToArray1Dim(res);
        }

        #endregion

        #region Calibration.

        /// <summary>
        /// Starts 4 port SOLT calibration wizard.
        /// </summary>
        public void Set4PortSOLTCal(int channel)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:METH:SOLT4 1,2,3,4");
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Measures the open standard.
        /// </summary>
        /// <param name="port">the port to measure on.</param>
        public void Set4PortSOLTOpen(int channel, int port)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:OPEN " + port);
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Measures the short standard.
        /// </summary>
        /// <param name="port">the port to measure on.</param>
        public void Set4PortSOLTShort(int channel, int port)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:SHOR " + port);
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Measures the load standard.
        /// </summary>
        /// <param name="port">the port to measure on.</param>
        public void Set4PortSOLTLoad(int channel, int port)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:LOAD " + port);
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Measures the thru standard.
        /// </summary>
        /// <param name="portIn">the port for the thru into.</param>
        /// <param name="portOut">the port for the thru out of.</param>
        public void Set4PortSOLTThru(int channel, int portIn, int portOut)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:THRU " + portIn + "," + portOut);
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Starts 4 port TRL calibration wizard.
        /// </summary>
        public void Set4PortTRLCal(int channel)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:METH:TRL4 1,2,3,4");
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Measures the thru standard. 
        /// </summary>
        /// <param name="portIn">the port for the thru into.</param>
        /// <param name="portOut">the port for the thru out of.</param>
        public void Set4PortTRLThru(int channel, int portIn, int portOut)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:TRLT " + portIn + "," + portOut);
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Measures the reflect standard.
        /// </summary>
        /// <param name="port">the port to measure on.</param>
        public void Set4PortTRLReflect(int channel, int port)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:TRLR " + port);
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Measures the line standard.
        /// </summary>
        /// <param name="portIn">the port for the line into.</param>
        /// <param name="portOut">the port for the line out of.</param>
        public void Set4PortTRLLine(int channel, int portIn, int portOut)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:TRLL " + portIn + "," + portOut);
            WaitForOperationComplete(6000);
        }

        /// <summary>
        /// Performs a 1 to 4 port ECal on channel 1 for the given ports.
        /// </summary>
        public void RunVnaEcal(params int[] portNumbers)
        {
            // Arguments are checked before the connection check, so bad input throws even when
            // offline. This always acts on channel 1. The SOLT number equals the number of ports
            // given; for example, ports 1 and 3 produce ":SENS1:CORR:COLL:ECAL:SOLT2 " followed by
            // the port list.
            if (portNumbers == null)
            {
                throw new ArgumentNullException();
            }
            if (portNumbers.Length < 1 || portNumbers.Length > 4)
            {
                throw new ArgumentOutOfRangeException("E-Cal can only be done on 1, 2, 3 or 4 ports");
            }
            if (!Connected)
                return;
            SendCommand(string.Format(":SENS1:CORR:COLL:ECAL:SOLT{0} {1}", portNumbers.Length, portNumbers.ToScpiString()));
        }

        /// <summary>
        /// Sets the current sub-class for the selected 4-port calibration
        /// </summary>
        /// <param name="subClass">the subclass</param>
        public void Set4PortSubClass(int channel, int subClass)
        {
            if (!Connected)
                return;
            SendCommand(":SENS" + channel + ":CORR:COLL:SUBC " + subClass);
        }

        /// <summary>
        /// Calculates the calibration coefficients from the measured standards.
        /// </summary>
        /// <returns>Returns true if the process was completed sucsessfully.</returns>
        public bool CalculateCalCoefficients(int channel)
        {
            if (!Connected)
                return true;

            try
            {
                // Any exception from the send is swallowed and reported as false. Offline calls
                // return true.
                SendCommand(":SENS" + channel + ":CORR:COLL:SIMP:SAVE");
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Kit.

        /// <summary>
        /// Resets all active calibration kit settings to instrument preset
        /// </summary>
        public void RestoreCalKit(int channel)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:RES");
        }

        /// <summary>
        /// Selects currently used calibration kit using a number
        /// </summary>
        /// <param name="number">the number of the calibration kit</param>
        public void SelectCalKit(int channel, int number)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT " + number);
        }

        /// <summary>
        /// Sets a name for a selected calibration kit
        /// </summary>
        public void SetCalKitName(int channel, string name)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:LAB \"" + name + "\"");
        }

        /// <summary>
        /// Queries the label for a calibration kit.
        /// </summary>
        /// <returns>The label of the current calibration kit. </returns>
        public string GetCalKitName(int channel)
        {
            if (!Connected)
                return null;

            return QueryString(":SENS" + channel + ":CORR:COLL:CKIT:LAB?");
        }

        /// <summary>
        /// Sets a calibration kit using its label
        /// </summary>
        /// <param name="name">the label.</param>
        /// <returns>true if the label of the allowed types contains the label</returns>
        public bool SelectCalKit(int channel, string name)
        {
            if (!Connected)
                return false;

            // Kit slots are probed in order 1 to 30 and the search stops at the first label match.
            // On no match the method returns false, and the instrument is left on kit 30, not on
            // the kit that was selected before the call.
            for (int i = 1; i <= 30; i++)
            {
                SelectCalKit(channel, i);
                // The reply is compared ignoring case and quotes.
                if (GetCalKitName(channel).Replace("\"", "").ToUpper() == name.ToUpper())
                { return true; }
            }
            return false;
        }

        /// <summary>
        /// Sets the label of the specified calibration kit standard
        /// </summary>
        /// <param name="standard">the standard.</param>
        /// <param name="label">the label.</param>
        public void SetCalKitStandardLabel(int channel, int standard, string label)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":LAB \"" + label + "\"");
        }

        /// <summary>
        /// Sets the type of the specified calibration kit standard
        /// </summary>
        /// <param name="standard">the standard</param>
        /// <param name="type">the type</param>
        public void SetCalKitStandardType(int channel, int standard, EnaCalKitStandardTypeE type)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":TYPE " + type);
        }

        /// <summary>
        /// Gets the label of the specified calibration kit standard
        /// </summary>
        /// <param name="standard">the standard.</param>
        /// <returns>the specified label.</returns>
        public string GetCalKitStandardLabel(int channel, int standard)
        {
            if (!Connected)
                return null;

            // The reply comes quoted, and the quotes are trimmed so that callers can compare
            // against plain names.
            return QueryString(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":LAB?").Trim('"');
        }

        /// <summary>
        /// Sets the electrical delay of the Offset Calibration Kit Standard. The correct value for this setting is 1/(2*pi*Z0*C)  where C is the capacitance of the open device. 
        /// </summary>
        /// <param name="standard">the standard</param>
        public void SetCalKitOffsetDelay(int channel, int standard, double delay)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":DEL " + delay.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the Offset Calibration Kit Standard impedance value.
        /// Standard impedance is necessary in order to correct off the 50 ohms network analyzer
        /// </summary>
        /// <param name="standard">the standard</param>
        /// <param name="value">value of the impedance</param>
        public void SetCalKitOffsetZ0(int channel, int standard, double value)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":Z0 " + value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the loss in the Offset Calibration Kit Standard. 
        /// </summary>
        public void SetCalKitOffsetLoss(int channel, int standard, double loss)
        {
            if (!Connected)
                return;

            SendCommand("SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":LOSS " + loss.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the minimum frequency for the calibration kit.
        /// </summary>
        /// <param name="standard">the standard</param>
        public void SetCalKitMinFreq(int channel, int standard, double min)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":FMIN " + min.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the maximum frequency for the calibration kit
        /// </summary>
        /// <param name="standard">the standard</param>
        public void SetCalKitMaxFreq(int channel, int standard, double max)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":FMAX " + max.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Specifies the media of the calibration kit standard
        /// </summary>
        /// <param name="standard">the standard.</param>
        public void SetCalKitMedia(int channel, int standard, EnaCalKitStandardMediaE media)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":CHAR " + media);
        }

        /// <summary>
        /// Sets the Length type of the short or open calibration kit standard.
        /// </summary>
        /// <param name="standard">the standard</param>
        public void SetCalKitLengthType(int channel, int standard, EnaCalKitStandardLengthTypeE lengthType)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:STAN" + standard + ":LTYP " + lengthType);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Open for the given SubClass and port. 
        /// </summary>
        /// <param name="subClass">the sub class to choose</param>
        /// <param name="port">the port number</param>
        /// <param name="standardNumber">the standard to choose</param>
        public void SetCalKitOpen(int channel, int subClass, int port, int standardNumber)
        {
            if (!Connected)
                return;

            // The subclass is selected first, because the standard assignment that follows applies
            // to the selected subclass.
            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            SendCommand("SENS" + channel + ":CORR:COLL:CKIT:ORD:OPEN " + port + "," + standardNumber);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Open for the given SubClass and port. 
        /// </summary>
        /// <param name="subClass">the sub class to choose</param>
        /// <param name="port">the port number</param>
        /// <param name="standardName">the name of the standard to choose</param>
        public void SetCalKitOpen(int channel, int subClass, int port, String standardName)
        {
            if (!Connected)
                return;
            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            // Every matching standard is applied, not just the first one. If several standards
            // share the label, the last match among 1 to 30 wins. The label comparison is exact
            // and case-sensitive.
            for (int i = 1; i <= 30; i++)
                if (GetCalKitStandardLabel(channel, i) == standardName)
                    SetCalKitOpen(channel, subClass, port, i);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Short for the given SubClass and port. 
        /// </summary>
        /// <param name="subClass">the sub class to choose</param>
        /// <param name="port">the port number</param>
        /// <param name="standardNumber">the standard to choose</param>
        public void SetCalKitShort(int channel, int subClass, int port, int standardNumber)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            SendCommand("SENS" + channel + ":CORR:COLL:CKIT:ORD:SHOR " + port + "," + standardNumber);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Short for the given SubClass and port. 
        /// </summary>
        /// <param name="subClass">the sub class to choose</param>
        /// <param name="port">the port number</param>
        /// <param name="standardName">the name of the standard to choose</param>
        public void SetCalKitShort(int channel, int subClass, int port, String standardName)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            // Here the surrounding quotes are trimmed, but GetCalKitStandardLabel has already
            // trimmed them, so this trim changes nothing. A match needs the label text to be
            // exactly equal, including case.
            for (int i = 1; i <= 30; i++)
                if (GetCalKitStandardLabel(channel, i).Trim('"') == standardName)
                    SetCalKitShort(channel, subClass, port, i);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Load for the given SubClass and port. 
        /// </summary>
        /// <param name="subClass">the sub class to choose</param>
        /// <param name="port">the port number</param>
        /// <param name="standardNumber">the standard to choose</param>
        public void SetCalKitLoad(int channel, int subClass, int port, int standardNumber)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            SendCommand("SENS" + channel + ":CORR:COLL:CKIT:ORD:LOAD " + port + "," + standardNumber);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Load for the given SubClass and port. 
        /// </summary>
        /// <param name="subClass">the sub class to choose</param>
        /// <param name="port">the port number</param>
        /// <param name="standardName">the name of the standard to choose</param>
        public void SetCalKitLoad(int channel, int subClass, int port, String standardName)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            for (int i = 1; i <= 30; i++)
                if (GetCalKitStandardLabel(channel, i) == standardName)
                    SetCalKitLoad(channel, subClass, port, i);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Thru for the given SubClass and ports. 
        /// </summary>
        /// <param name="standardNumber">the standard to choose</param>
        public void SetCalKitThru(int channel, int subClass, int portIn, int portOut, int standardNumber)
        {
            if (!Connected)
                return;
            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);

            SendCommand("SENS" + channel + ":CORR:COLL:CKIT:ORD:THRU " + portIn + "," + portOut + "," + standardNumber);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Thru for the given SubClass and ports. 
        /// </summary>
        /// <param name="standardName">the name of the standard to choose</param>
        public void SetCalKitThru(int channel, int subClass, int portIn, int portOut, String standardName)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            for (int i = 1; i <= 30; i++)
                if (GetCalKitStandardLabel(channel, i) == standardName)
                    SetCalKitThru(channel, subClass, portIn, portOut, i);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Thru in TRL calibration for the given SubClass and ports. 
        /// </summary>
        /// <param name="standardNumber">the standard to choose</param>
        public void SetCalKitTRLThru(int channel, int subClass, int portIn, int portOut, int standardNumber)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            SendCommand("SENS" + channel + ":CORR:COLL:CKIT:ORD:TRLT " + portIn + "," + portOut + "," + standardNumber);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Thru in TRL calibration for the given SubClass and ports. 
        /// </summary>
        /// <param name="standardName">the name of the standard to choose</param>
        public void SetCalKitTRLThru(int channel, int subClass, int portIn, int portOut, String standardName)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            // The Replace of quotes has no effect on a label that is already trimmed. As in the
            // other by-name overloads, every matching standard is applied in turn, and the
            // highest-numbered match is the one that sticks.
            for (int i = 1; i <= 30; i++)
                if (GetCalKitStandardLabel(channel, i).Replace("\"", "") == standardName)
                    SetCalKitTRLThru(channel, subClass, portIn, portOut, i);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Reflect in TRL calibration for the given SubClass. 
        /// </summary>
        /// <param name="standardNumber">the standard to choose</param>
        public void SetCalKitTRLReflect(int channel, int subClass, int standardNumber)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:TRLR " + standardNumber);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Reflect in TRL calibration for the given SubClass. 
        /// </summary>
        /// <param name="standardName">the name of the standard to choose</param>
        public void SetCalKitTRLReflect(int channel, int subClass, String standardName)
        {
            if (!Connected)
                return;

            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            for (int i = 1; i <= 30; i++)
                if (GetCalKitStandardLabel(channel, i).Replace("\"", "") == standardName)
                    SetCalKitTRLReflect(channel, subClass, i);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Line in TRL calibration for the given SubClass and ports. 
        /// </summary>
        /// <param name="standardNumber">the standard to choose</param>
        public void SetCalKitTRLLine(int channel, int subClass, int portIn, int portOut, int standardNumber)
        {
            if (!Connected)
                return;
            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:TRLL " + portIn + "," + portOut + "," + standardNumber);
        }

        /// <summary>
        /// Specifies a calibration kit standard to use as Line in TRL calibration for the given SubClass and ports. 
        /// </summary>
        /// <param name="standardName">the name of the standard to choose</param>
        public void SetCalKitTRLLine(int channel, int subClass, int portIn, int portOut, String standardName)
        {
            if (!Connected)
                return;
            SendCommand(":SENS" + channel + ":CORR:COLL:CKIT:ORD:SEL " + subClass);
            for (int i = 1; i <= 30; i++)
                if (GetCalKitStandardLabel(channel, i).Replace("\"", "") == standardName)
                    SetCalKitTRLLine(channel, subClass, portIn, portOut, i);
        }

        /// <summary>
        /// Stores the specified calibration kit on the memory device. If the calibration kit file exists, this command overwrites the existing file without warning. 
        /// </summary>
        /// <param name="position">value between 30 and 1</param>
        /// <param name="path">path to store the calkit on the ENA device</param>
        /// <param name="fileName">name of the kit file</param>
        public void ExportCalKit(int position, string path, string fileName)
        {
            if (!Connected)
                return;

            SendCommand(":MMEM:STOR:CKIT" + position + " \"" + Path.Combine(path, fileName) + "\"");
        }

        /// <summary>
        /// Stores the calibration kit with the given label on the memory device. If the calibration kit file exists, this command overwrites the existing file without warning. 
        /// </summary>
        /// <param name="path">path to store the calkit on the ENA device</param>
        /// <param name="fileName">name of the kit file</param>
        /// <param name="calKitName">label of the calkit to export</param>
        /// <param name="channel"></param>
        public void ExportCalKit(int channel, string calKitName, string path, string fileName)
        {
            if (!Connected)
                return;

            CreateDirectory(path);
            // This uses the same label scan as SelectCalKit(channel, name). If no kit matches,
            // nothing is exported, yet the directory has already been created and kit 30 is left
            // selected.
            for (int i = 1; i <= 30; i++)
            {
                SelectCalKit(channel, i);
                if (GetCalKitName(channel).Replace("\"", "").ToUpper() == calKitName.ToUpper())
                {
                    ExportCalKit(i, path, fileName);
                    return;
                }
            }
        }

        /// <summary>
        /// Loads the specified calibration kit from the memory device. If the calibration kit is not specified as a file path, the instrument loads the file from its current default directory. 
        /// </summary>
        /// <param name="position">value between 30 and 1</param>
        /// <param name="path">path to the calkit on the ENA device</param>
        /// <param name="fileName">name of the kit file</param>
        public void ImportCalKit(int position, string path, string fileName)
        {
            if (!Connected)
                return;

            SendCommand(":MMEM:LOAD:CKIT" + position + " \"" + Path.Combine(path, fileName) + "\"");
        }

        /// <summary>
        /// Loads a calibration kit from the memory device into the position of the kit with the given label, or of the kit labelled "User" if no such kit exists. 
        /// </summary>
        /// <param name="path">path to the calkit on the ENA device</param>
        /// <param name="fileName">name of the kit file</param>
        /// <param name="calKitName">label of the calkit position to load into</param>
        /// <param name="channel"></param>
        public void ImportCalKit(int channel, string calKitName, string path, string fileName)
        {
            if (!Connected)
                return;

            // Kits 1 to 30 are probed by label, ignoring case and quotes. If none matches, the
            // index is reset to 0 so the loop increments it to 1 and restarts the scan looking for
            // "User". The check against "USER" stops a second pass, so at most 60 kits are probed.
            // If neither label exists, nothing is loaded and the last kit probed stays selected.
            for (int i = 1; i <= 30; i++)
            {
                SelectCalKit(channel, i);
                if (GetCalKitName(channel).Replace("\"", "").ToUpper() == calKitName.ToUpper())
                {
                    ImportCalKit(i, path, fileName);
                    return;
                }
                else if (i == 30 && calKitName.ToUpper() != "USER")
                {
                    // The loop's i++ runs right after this, so the second pass begins at slot 1,
                    // not 0.
                    i = 0;
                    calKitName = "User";
                }
            }
        }

        /// <summary>
        /// Display Clear List of Error Message
        /// </summary>
        public void ClearWarningMessage()
        {
            if (!Connected)
                return;
            // Failures are ignored, so clearing the error display never throws.
            try { SendCommand(":DISP:CCL"); }
            catch { }
        }

        #endregion

    }
}

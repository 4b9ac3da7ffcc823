/*
 * Implements the DisplayPort aux-channel interface by turning each DPCD register access into a
 * text command for a separately loaded IBerReader library. LoadCustomBerReader must succeed first:
 * it finds the DLL in the directory of the given path, creates the reader through the component
 * loader and stores it. Writes become "address=hex-bytes" strings passed to Init. Reads send
 * "address:length?" through Init and take the reply from the double filled in by GetCounter. Link
 * configuration, training patterns, lane status and error counters are all built on DpcdWrite and
 * DpcdRead, and a lazily evaluated IsConnected makes most calls return a neutral value or do
 * nothing when there is no connection.
 */
using System;
using System.IO;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// This class implements any custom DisplayPort aux channel controller
	/// </summary>
	public class VFCustomDpAuxController : VFBaseInstrument, IVFAuxController
	{
		/// <summary>
		/// Joined to the directory taken from the caller's path; the log messages spell the file
		/// name out separately, so a rename has to change both.
		/// </summary>
		private const string m_DllName = "DpCustomBerReader.dll";
				
        /// <summary>
        /// Stays null until LoadCustomBerReader succeeds; connect, counter and every DPCD access go
        /// through it, so using them earlier fails with a NullReferenceException.
        /// </summary>
        private IBerReader m_CustomBerReader;
        private byte m_CustomRate1;
        private byte m_CustomRate2;
        private byte m_CustomRate3;
        private byte m_CustomRate4;
        private byte m_CustomRate5;
        /// <summary>
        /// Holds the directory with its trailing backslash, and only after a successful load.
        /// </summary>
        private string m_CustomBerDllPath = string.Empty;

		/// <summary>
		/// Initializes a new instance
		/// </summary>
		public VFCustomDpAuxController()
			: base("Aux Channel Controller")
		{
			Name = "CustomBER Aux Channel Controller";

			m_company.Value = "TelbeRen";
			m_model.Value = "CustomBerAuxController";
		}

        public void SetLinkBwValueCustomRate1(byte value)
        {
            m_CustomRate1 = value;
        }

        public void SetLinkBwValueCustomRate2(byte value)
        {
            m_CustomRate2 = value;
        }

        public void SetLinkBwValueCustomRate3(byte value)
        {
            m_CustomRate3 = value;
        }

        public void SetLinkBwValueCustomRate4(byte value)
        {
            m_CustomRate4 = value;
        }

        public void SetLinkBwValueCustomRate5(byte value)
        {
            m_CustomRate5 = value;
        }

        /// <summary>
        /// Empty until a load succeeds; a failed load keeps whatever value an earlier successful
        /// load left.
        /// </summary>
        public string CustomBerDllPath => m_CustomBerDllPath;

		/// <summary>
		/// Returns false for a missing file or a loader failure, true once the reader is stored,
		/// and throws when the created object is not an IBerReader.
		/// </summary>
		public bool LoadCustomBerReader(string path)
		{
			VFComponentLoader loader = new VFComponentLoader();
			VFComponent creator = null;

			// Keeps everything up to and including the last backslash: "tools\\run.exe" becomes
			// "tools\\". With no backslash, LastIndexOf gives -1, the path becomes "" and the DLL
			// is looked for relative to the working directory; forward slashes are not treated as
			// separators.
			path = path.Substring(0, path.LastIndexOf("\\") + 1);
            
			if (false == File.Exists(path + m_DllName))
			{
				Log.Internal("No File '" + path + "DpCustomBerReader.dll' for DisplayPort found");
				return false;
			}
			
			// The loader is given the checked path, so the file loaded is the one found above.
			if (false == loader.Load(path + m_DllName, out creator))
			{
				Log.Internal("Could not load '" + path + "DpCustomBerReader.dll'");
				return false;
			}
			try
			{
				Log.Internal("Custom BerDll '" + path + "DpCustomBerReader.dll' loaded");
				// A library that loads but does not implement IBerReader fails at this cast and
				// surfaces as VFAutomationException rather than a false return.
				m_CustomBerReader = (IBerReader)creator.CreateInstance();
                // Recorded only after the cast has passed, so the property never names a directory
                // whose DLL was rejected.
                m_CustomBerDllPath = path;
                return true;
			}
			catch (InvalidCastException)
			{
				throw (new VFAutomationException("Could not cast DpCustomBerReader to IBerReader interface! Your dll seems to be wrong! It has to implement the IBerReader Interface"));
			}
		}

        /// <summary>
        /// Connects the reader before the base connection; m_IsConnected becomes 1 only when both
        /// have returned without an exception.
        /// </summary>
        protected override void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            try
            {
              m_CustomBerReader.Connect(address);
              Log.Progress("Connection to the custom BER reader established");
            }
            catch (Exception exc)
            {
              // Zero marks a failed attempt, so the IsConnected getter does not retry on its own;
              // only an explicit Connect, as in InitAuxController, tries again.
              m_IsConnected = 0;
              throw new Exception($"{exc.Message}: Could not connect to the custom BER reader");
            }       

            // If this base call throws, m_IsConnected keeps its previous value, so a -1 there lets
            // the next IsConnected access try once more.
            base.ConnectSpecific(address, timeOut, queryIdentity, performReset);
            m_IsConnected = 1;
        }

        public override void Disconnect()
		{
            // With no reader loaded there is nothing to disconnect but the base.
            m_CustomBerReader?.Disconnect();
            // Returning to -1 makes the next IsConnected access reconnect automatically.
            m_IsConnected = -1;
            base.Disconnect();
        }

		/// <summary>
		/// Three states: -1 not yet tried or disconnected, 0 last attempt failed, 1 connected.
		/// </summary>
		private int m_IsConnected = -1;
		private bool IsConnected 
		{ 
			get
			{
				// The first access triggers a connect with a 15-second timeout; an exception from
				// Connect propagates to whichever method asked.
				if (m_IsConnected < 0)
				{
                    Connect(m_address.Value, TimeSpan.FromSeconds(15), true, true);
				}

				if (m_IsConnected > 0)
				{
					return true;
				}

				return false;
			}
		}
		
		/// <summary>
		/// The lane argument selects nothing, and Start is called without the IsConnected check, so
		/// no lazy connect happens here.
		/// </summary>
		public void EnableErrorCounter(int lane)
		{					
            m_CustomBerReader.Start();
        }

		public bool GetFrequencyLockState ( Int32 lane )
		{
			// Without a connection the lock is reported as achieved.
			if ( false == IsConnected )
			{
				return true;
			}

			try
			{
				// Each call issues a fresh status read through GetLaneState; nothing is cached.
				return GetLaneState ( lane ).ClockRecoveryDone;
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not get frequency lock state", exc ) );
			}
		}

		public bool GetSymbolLockState(int lane)
		{
			if ( false == IsConnected )
			{
				return true;
			}

			try
			{
				return GetLaneState (lane).SymbolLocked;
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not query symbol lock state", exc ) );
			}

		}

		public bool GetInterLaneAlignState() //Return false when not all lanes are aligned on a symbol boundary.
		{
			// Reported as aligned when not connected, like the lock states.
			if ( false == IsConnected )
			{
				return true;
			}

			DPCD_AddressE address = DPCD_AddressE.LANE_ALIGN_STATUS_UPDATED;
			// Only bit 0 of the status byte decides the result.
			byte response = DpcdRead((uint)address, 1)[0];
			return ((response & 0x1) > 0) ? true : false;
		}

		/// <summary>
		/// Reads the bit error count of a lane
		/// </summary>
		/// <param name="lane">0...3</param>
		/// <returns>Number of bit errors</returns>
		public Int32 ReadErrorCounter(int lane)
		{
			// Without a connection the count is reported as zero.
			if ( false == IsConnected )
			{
				return 0;
			}

			uint registerAddress;

            // Each lane's counter takes two bytes, so lane N reads from the lane 0 address + 2N.
            registerAddress = (uint)((int)DPCD_AddressE.SYMBOL_ERROR_COUNT_LANE0 + 2 * lane);
            
            // For lane 2 the address is SYMBOL_ERROR_COUNT_LANE0 + 4. If the reply is {0x05,
            // 0x80}, ToUInt16 gives 0x8005 and masking gives 5.
            try
			{
				// The two bytes are read little-endian; the top bit is the count-valid flag, not
				// part of the count.
				return BitConverter.ToUInt16 (DpcdRead ( registerAddress, 2 ), 0) & 0x7FFF;
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not read error counter of lane " + lane.ToString (), exc ) );
			}
		}

		/// <summary>
		/// Returns the error counter state, which is always true
		/// </summary>
		public bool ReadErrorCounterState( bool showDialog)
		{
			if (false == IsConnected)
			{
				return true;
			}

			try
			{
                return true;
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not query error counter state", exc ) );
			}	
		}

        public bool ReadErrorCounterState()
        {
			// Forwards with showDialog set to true.
			return ReadErrorCounterState(true);
        }

		/// <summary>
		/// Resets the error counter of a lane
		/// </summary>
		public void ResetErrorCounter(int lane)
		{
			if ( false == IsConnected )
			{
				return;
			}
			try
			{
                // The reset is sent as a text command naming the lane, e.g. "ResetErrorCounter_2"
                // for lane 2.
                m_CustomBerReader.Init("ResetErrorCounter_" + lane.ToString());
				// The counter is read right after the reset and the value is discarded.
				ReadErrorCounter(lane);
			}
			catch ( Exception exc )
			{
                throw (new Exception("AUX channel controller could not reset error counter of lane " + lane.ToString(), exc ) );
			}
		}

        public override bool DoNotConnect
        {
            get => base.DoNotConnect;
            set => base.DoNotConnect = value;
        }

        /// <summary>
        /// Reports the same flag the DoNotConnect property holds.
        /// </summary>
        public bool IsOffline()
        {
            return DoNotConnect;
        }

		public void InitAuxController()
		{
            // Besides the lazy connect inside IsConnected, this covers state 0, where the getter
            // would not retry.
            if ( false == IsConnected)
            {
                Connect(m_address.Value, TimeSpan.FromSeconds(15), true, true);
            }

            // Reached only when no exception escaped the connect attempts above.
            m_CustomBerReader.Init("Init");
		}

		public void SetTrainingPattern(DPAuxTrainingPatternE pattern, bool scramblingDisabled)
		{
			if ( false == IsConnected )
			{
				return;
			}
			try
			{
				uint address = (uint)DPCD_AddressE.TRAINING_PATTERN_SET;
				byte[] registerContent = new byte[1];

				if ( scramblingDisabled )
				{
					// Bit 5 of TRAINING_PATTERN_SET disables scrambling. The pattern value is
					// added in and must stay within the low bits so it cannot carry into bit 5.
					registerContent[0] |= DPAuxTRAINING_PATTERN_SET.SCRAMBLING_DISABLE.Mask();
				}

				// Pattern 2 with scrambling disabled gives 2 + 0x20 = 0x22; the addition equals an
				// OR only while the pattern value stays below 0x20.
				byte[] bufferWrite = { (byte)((byte)pattern + registerContent[0]) };
				DpcdWrite(address, bufferWrite);
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not set training pattern", exc ) );
			}
		}

		public void SetLinkQualityPattern ( DPAuxLinkQualityPatternE pattern, bool scramblingDisabled )
		{
			if ( false == IsConnected )
			{
				return;
			}
			try
			{
				uint address = (uint)DPCD_AddressE.TRAINING_PATTERN_SET;
				byte[] registerContent = new byte [ 1 ];

				if ( scramblingDisabled )
				{
					registerContent[0] |= DPAuxTRAINING_PATTERN_SET.SCRAMBLING_DISABLE.Mask();
				}

				// Clears the link-quality field and keeps the scrambling bit set just above.
				registerContent[0] = (byte)(registerContent[0] & ~DPAuxTRAINING_PATTERN_SET.LINK_QUAL_PATTERN_SET_mask);

				// The pattern is shifted into the link-quality field before the scrambling bit is
				// added, so both share the single register byte.
				byte[] bufferWrite = { (byte)( ( (byte)pattern << DPAuxTRAINING_PATTERN_SET.LINK_QUAL_PATTERN_SET_offset ) + registerContent [ 0 ] ) };
				DpcdWrite ( address, bufferWrite );
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not set link quality pattern", exc ) );
			}
		}

		public void SetLinkQualityPattern12(DPAuxLinkQualityPattern12E pattern, int lane)
		{
			if ( false == IsConnected )
			{
				return;
			}
			try
			{
				uint address = (uint)DPCD_AddressE.LINK_QUAL_LANE0_SET;
				byte[] registerContent = new byte [ 1 ];
				// Per-lane registers follow each other, so lane 2 writes LINK_QUAL_LANE0_SET + 2.
				address += (uint)lane;

				byte[] bufferWrite = { (byte)( (byte)pattern + registerContent [ 0 ] ) };
				DpcdWrite ( address, bufferWrite );
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not set link quality pattern of lane " + lane.ToString(), exc ) );
			}
		}

		public void SetLinkQualityPattern12(DPAuxLinkQualityPattern12E pattern)
		{
			// Only DoNotConnect is checked here; the IsConnected check, with its lazy connect,
			// happens inside DpcdWrite.
			if ( DoNotConnect )
			{
				return;
			}
			try
			{
				uint address = (uint)DPCD_AddressE.LINK_QUAL_LANE0_SET;
				byte p = (byte)pattern;
				// One write fills the four consecutive lane registers with the same pattern.
				byte[] bufferWrite = { p, p, p, p };

				DpcdWrite(address, bufferWrite);
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not set link quality pattern", exc ) );
			}
		}

		public bool GetEqualizationState(int lane)
		{
			if ( false == IsConnected )
			{
				return true;
			}
			try
			{
				return GetLaneState ( lane ).EqualizationDone;
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not query equalization state of lane " + lane.ToString(), exc ) );
			}
		}

		public void WriteLinkConfiguration(DPCD_DataRateIndicatorE highestSupportedBitrate, Int32 laneCount, DPCD_ChannelCodingIndicatorE channelCodingIndicator, bool eDp)
		{
			if ( false == IsConnected )
			{
				return;
			}
			try
			{
				byte[] bufferWrite = new byte [ 2 ];

				// The codes count in steps of 0.27 Gbit/s: 20 × 0.27 = 5.4 and 30 × 0.27 = 8.1.
				if ( highestSupportedBitrate == DPCD_DataRateIndicatorE.HBR3 ) 	    { bufferWrite [ 0 ] = 30; } // 8.1 - Gbit/s
				else if ( highestSupportedBitrate == DPCD_DataRateIndicatorE.HBR2 ) { bufferWrite [ 0 ] = 20; } // 5.4 - Gbit/s
				else if ( highestSupportedBitrate == DPCD_DataRateIndicatorE.HBR )  { bufferWrite [ 0 ] = 10; } // 2.7 - Gbit/s
				else if ( highestSupportedBitrate == DPCD_DataRateIndicatorE.RBR )  { bufferWrite [ 0 ] = 6;  } // 1.62 - Gbit/s
				else                                                                { bufferWrite [ 0 ] = 20; } // Default to HBR2

				// The lane count goes into the register after LINK_BW_SET in the same write; HBR2
				// with 4 lanes sends {20, 4}.
				bufferWrite [ 1 ] = (byte)laneCount;
				DpcdWrite ( (uint)DPCD_AddressE.LINK_BW_SET, bufferWrite );
				if ( eDp )
				{
					// Eight bytes are requested but only byte 0 is tested; eight is also the most
					// DpcdRead can return.
					byte[] maxLinkRate = DpcdRead( DPCD_AddressE.MAX_LINK_RATE, 8);
					if ( maxLinkRate [ 0 ] == 0 ) {

						byte[] dpLinkBwSetExtended = new byte [ 1 ];
						// Uses the enum's raw integer, not its named members, and writes it
						// unchanged as the rate index.
						switch ( (int)highestSupportedBitrate )
						{
							case 0: //RBR
								dpLinkBwSetExtended [ 0 ] = 0x00;
								break;
							case 1: //HBR
								dpLinkBwSetExtended [ 0 ] = 0x01;
								break;
							case 2: //HBR1.35
								dpLinkBwSetExtended [ 0 ] = 0x02;
								break;
							case 3: //HBR2
								dpLinkBwSetExtended [ 0 ] = 0x03;
								break;
							case 4: //Reserved4
								dpLinkBwSetExtended [ 0 ] = 0x04;
								break;
							case 5: //HBR3_3375
								dpLinkBwSetExtended [ 0 ] = 0x05;
								break;
							case 6: //HBR3
								dpLinkBwSetExtended [ 0 ] = 0x06;
								break;
							default:
								throw new Exception("Data Rate not supported!");
						}
						// An unsupported rate throws inside the try, so it reaches the caller
						// wrapped as a link-configuration failure.
						DpcdWrite( (uint)DPCD_AddressE.LINK_RATE_SET, dpLinkBwSetExtended );
					}
				}
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not write link configuration", exc ) );
			}

		}

        /// <summary>
        /// Only channel coding 8b10b!
        /// </summary>
		public void WriteTrainingLaneSet(Int32 laneCount, Int32 voltageLevel ,Int32 PreEmphasisLevel)
		{
			if ( false == IsConnected )
			{
				return;
			}
			try
			{
				// One byte per lane, written in one burst from TRAINING_LANE0_SET; a laneCount of
				// 0 sends an empty value list.
				byte[] bufferWrite = new byte [ laneCount ];

				for ( int i = 0; i < laneCount; i++ )
				{
					// Voltage level 2 with pre-emphasis level 1 gives 2 + (1 << 3) = 10 for every
					// lane.
					bufferWrite [ i ] = (byte)( voltageLevel + ( PreEmphasisLevel << 3 ) );									
				}
				DpcdWrite((uint)DPCD_AddressE.TRAINING_LANE0_SET, bufferWrite);
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not configure lanes", exc ) );
			}
		}	

		public void WriteTrainingLaneSet128b132b(DPAuxTrainingPatternE pattern, int laneCount, int txEqPreset)
		{
			if ( false == IsConnected )
			{
				return;
			}
			try
			{
				byte[] bufferWrite = new byte[laneCount];

				for ( int i = 0; i < laneCount; i++ )
				{
					// The cast keeps only the low eight bits, so presets above 255 wrap around.
					bufferWrite[i] = (byte)txEqPreset; //TX_FFE Preset		
				}
				DpcdWrite((uint)DPCD_AddressE.TRAINING_LANE0_SET, bufferWrite);
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not configure lanes", exc ) );
			}
		}

		public void DpcdWrite(DPCD_AddressE address, byte[] buffer)
		{
			DpcdWrite((UInt32)address, buffer);
		}

		public void DpcdWrite(uint address, byte[] buffer)
		{
			if ( false == IsConnected )
			{
				return;
			}
			// Builds lowercase, unpadded hex joined by dashes: {0x1E, 0x04} becomes "1e-4", and
			// address 256 gives the command "256=1e-4".
			string val = "";
			foreach (byte elem in buffer)
            {
				if (val.Length > 0)
                {
					val += "-";
                }
				val += elem.ToString("x");
            }
			try
			{
                m_CustomBerReader.Init(address.ToString() + "=" + val);
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not write to DPCD register 0x" + address.ToString("X4"), exc ) );
			}
		}

		public byte[] DpcdRead(DPCD_AddressE address, UInt32 length)
		{
			return DpcdRead((UInt32)address, length);
		}

		public byte[] DpcdRead(uint address, uint length)
		{
			if (false == IsConnected)
			{
				// An empty array stands for no connection, and callers that index the reply must
				// handle it.
				return new byte[0];
			}
			// Address and length are also seeded into the two values passed by reference to
			// GetCounter.
			double value1 = address;
			double value2 = length;
			byte[] result = new byte[length];
			try
			{
				// Address 514 with length 2 gives the query "514:2?".
				string val = Convert.ToString(address) + ":" + Convert.ToString(length) + "?";
                m_CustomBerReader.Init(val);
                m_CustomBerReader.GetCounter(ref value1, ref value2);
                // A double yields eight bytes, so a length above 8 overruns tmp and is reported as
                // a read failure through the catch below.
                byte[] tmp = BitConverter.GetBytes(value1);
				for (int i = 0; i < length; ++i)
                {
                    result[i] = tmp[i];
				}
				return result;
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( $"AUX channel controller could not read from DPCD register 0x{address:X4}", exc ) );
			}
		}

		/// <summary>
		/// Without a connection an empty array comes back; with one, the call always throws
		/// NotImplementedException.
		/// </summary>
		public byte[] EdidRead(uint address, uint length)
		{
			if ( false == IsConnected )
			{
				return new byte[0];
			}
            throw new NotImplementedException("EdidRead() not necessarry for PHY tests");
		}

        public void SetPhySinkTestState(bool state, int lane)
        {
            if (false == IsConnected)
            {
                return;
            }
            try
            {                                                                        
                byte[] registerContent = new byte[1];
                if (state)
                {
                    // Bit 7 carries the requested state.
                    registerContent[0] = 128;
                }
                else
                {
                    registerContent[0] = 0;
                }

                // The lane number goes into bits 4 and 5: lane 3 with state true gives 0x80 | 0x30
                // = 0xB0.
                switch (lane)
                {
                    case 0:
						registerContent[0] |= 0x00;
						break;

                    case 1:
                        registerContent[0] |= 0x10;
                        break;

                    case 2:
                        registerContent[0] |= 0x20;
                        break;

                    case 3:
                        registerContent[0] |= 0x30;
                        break;

                    default:
                        // Thrown inside the try, so it reaches the caller wrapped as a
                        // sink-test-state failure.
                        throw new Exception("Lane " + lane + " not supported!");
                }

                DpcdWrite(DPCD_AddressE.TEST_SINK, registerContent);
            }
            catch (Exception exc)
            {
                throw (new Exception("AUX channel controller could not set sink test state", exc));
            }

        }

        public void SetDownSpreadControlState(bool SscEnabled)
        {
			if ( false == IsConnected )
			{
				return;
			}
			try
			{
				// Writes bit 4 set when enabled and an all-zero byte when disabled.
				if (SscEnabled) { DpcdWrite(DPCD_AddressE.DOWNSPREAD_CTRL, new byte[1] { 0x10 }); }
				else { DpcdWrite(DPCD_AddressE.DOWNSPREAD_CTRL, new byte[1] { 0 }); }
			}
			catch (Exception exc)
			{
				throw (new Exception("AUX channel controller could not set downspread control state", exc));
			}
		}

        public byte[] ReadLaneAdjustRequest(int laneCount)
		{
			if ( false == IsConnected)
			{
				return new byte[0];
			}
			try
			{
				// Up to two lanes need one byte and three or four lanes need two; laneCount 4
				// reads 2 bytes.
				return DpcdRead((uint)DPCD_AddressE.ADJUST_REQUEST_LANE0_1, (uint)( ( laneCount <= 2 ) ? 1 : 2));
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not read lane adjust request", exc ) );
			}
		}

		public byte[] ReadLinkDeviceStatusField128b132b()
		{
			// Offline callers always get six zero bytes, but a failed connection still returns an
			// empty array from DpcdRead.
			if ( DoNotConnect )
			{
				return new byte[6];
			}
			try
			{
				return DpcdRead((uint)DPCD_AddressE.LANE0_1_STATUS, 6);
			}
			catch ( Exception exc )
			{
				throw ( new Exception ( "AUX channel controller could not read lane LinkDeviceStatusField 128b/132b", exc ) );
			}
		}
		public void SetDpPwrState(bool state)
		{
			if ( false == IsConnected )
			{
				return;
			}
			// There is no try here; a failed write arrives already wrapped by DpcdWrite's register
			// message.
			byte[] registerContent = new byte [ 1 ];

			if ( state )
			{
				registerContent [ 0 ] = 1;
			}
			else
			{
				registerContent [ 0 ] = 2;
			}

			DpcdWrite ( DPCD_AddressE.SET_POWER, registerContent );
		}

		public void SetDpPwr( UInt16 level ) 
		{
			if ( false == IsConnected )
			{
				return;
			}
			// Throws only when connected; offline calls return quietly, though the IsConnected
			// check may first attempt a connection.
			throw new NotImplementedException("Set DP_Pwr level is not implemented for CustomBerAuxController");
		}

		public UInt16 GetDpPwr( )
		{
			if ( false == IsConnected )
			{
				return 0;
			}
			throw new NotImplementedException("Get DP_Pwr level is not implemented for CustomBerAuxController");
		}

		public void SetChannelEncoding(DPCD_ChannelCodingIndicatorE dpGeneration)
		{
			throw new NotImplementedException ();
		}

		/// <summary>
		/// Reads the lane state and symbol lock state from a lane of the source
		/// </summary>
		/// <param name="lane">0...3</param>
		/// <returns>Structure with the lane state and symbol lock state</returns>
		public DPCD_LaneStateIndicator GetLaneState(int lane)
		{
			UInt32 registerLength;

			// Lanes 0 and 1 need the shorter status read and lanes 2 and 3 the longer one; only
			// the last byte read is decoded.
			if (lane < 2)
			{
				registerLength = (uint)DPCD_LaneStateIndicator.LaneStateIndicatorSize.Half;
			}
			else
			{
				registerLength = (uint)DPCD_LaneStateIndicator.LaneStateIndicatorSize.Full;
			}
			
			        
			byte[] registerContent = DpcdRead((uint)DPCD_AddressE.LANE0_1_STATUS, registerLength);
			// An empty reply is replaced with zeros, so every flag comes back false.
			if (registerContent.Length == 0)
			{
				registerContent = new byte[registerLength];
			}
			int i = 0;

			// Odd lanes sit in the upper nibble, so their bits start at 4 instead of 0.
			if (lane % 2 != 0)
			{
				i = 4;
			}
			DPCD_LaneStateIndicator laneState;
			// Clock recovery, equalization and symbol lock are three consecutive bits; for lane 1
			// a status byte of 0x70 sets all three.
			laneState.ClockRecoveryDone = (GetBitFromByte(registerContent[registerLength - 1], i++) == '1') ? true : false;
			laneState.EqualizationDone = (GetBitFromByte(registerContent[registerLength - 1], i++) == '1') ? true : false;
			laneState.SymbolLocked = (GetBitFromByte(registerContent[registerLength - 1], i) == '1') ? true : false;

			return laneState;
		}

		/// <summary>
		/// Returns the bit as a character: data 0x25 at position 2 masks with 4, leaves 4 and gives
		/// '1'.
		/// </summary>
		public static char GetBitFromByte(byte data, int position)
		{
			int mask = 0x01;
			mask <<= position;
			data &= (byte)mask;
			if (data != 0)
			{
				return '1';
			}
			return '0';
		}

		public bool IntraHopAUXReplyIndication()
		{
			throw new NotImplementedException();
		}

		public TimeSpan GetDutTrainingReadInterval_EQ_FromDPCD(DPCD_ChannelCodingIndicatorE channelCodingCap)
		{
			throw new NotImplementedException();
		}
	}
}

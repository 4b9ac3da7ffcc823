/*
 * Defines the enumerations used to pick settings on a VFAgE50xx instrument: S-parameters, trigger
 * sources, sweep types, display splits, marker searches, calibration-kit standards, result
 * formats, embedding and port-matching options. It also defines a creator class that hands out new
 * VFAgE50xx instances. Each enumeration starts at zero and counts up in the order its members are
 * written.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Members after SDD11 count up by one, so SCC22 is 15 and CMRR is 18. Inserting or reordering
    /// members changes the number of every later member.
    /// </summary>
    public enum EnaFrequencyParamE
    {
        SDD11 = 0,
        SDD21,
        SDD12,
        SDD22,
        SCD11,
        SCD21,
        SCD12,
        SCD22,
        SDC11,
        SDC21,
        SDC12,
        SDC22,
        SCC11,
        SCC21,
        SCC12,
        SCC22,
        IMB1,
        IMB2,
        CMRR        
    };

    /// <summary>
    /// Counting from zero gives IMB 9, CMRR 10 and CMRR2 11. CMRR here does not share its number
    /// with CMRR in EnaFrequencyParamE (18), so the two enumerations cannot be cast into each other
    /// by value.
    /// </summary>
    public enum EnaFrequencySEBalancedParamE
    {
        SSS11 = 0,
        SDS21,
        SSD12,
        SCS21,
        SSC12,
        SDD33,
        SCD22,
        SDC22,
        SCC22,
        IMB,
        CMRR,
        CMRR2,
    }




    public enum EnaTriggerSourceE
    {
        INTernal = 0,
        EXTernal,
        MANual,
        BUS
    }

    public enum SweepE
    {
        LINear = 0,
        LOGarithmic,
        SEGment,
        POWer,
        BIAS,
    }


    public enum EnaSplitModeE
    {
        D1 = 0,
        D12,
        D1_2,
        D123,
        D1_2_3,
        D1234,
        D1_2_3_4,
        D12_34,
        D123_456,
        D12_34_56,
        D1234_5678,
        D12_34_56_78,
        D123_456_789,
        D123__ABC,
        D1234__9ABC,
        D1234__DEFG
    }

    public enum EnaMarkerSearchTransitionE
    {
        POSitive = 0,
        NEGative,
        BOTH
    }

    public enum EnaMarkerSearchTypeE
    {
        MAXimum = 0,
        MINimum,
        PEAK,
        LPEak,
        RPEak,
        TARGet,
        LTARget,
        RTARget,

    }

    public enum EnaCalKitStandardLengthTypeE
    {
        FIXed = 0,
        SLIDing,
        OFFSet,
    }

    public enum EnaCalKitStandardTypeE
    {
        OPEN = 0,
        SHORt,
        LOAD,
        THRU,
        UTHRu,
        ARBI,
        NONE
    }
    public enum EnaCalKitStandardMediaE
    {
        COAXial = 0,
        WAVeguide
    }


    public enum EnaFreqResultFormatE
    {
        MLOGarithmic = 0,
        PHASe,
        GDELay,
        SLINear,
        SLOGarithmic,
        POLar,
        MLINear,
        SWR,
        REAL,
        IMAGinary,
        UPHase,
        PPHase
    }

    public enum EnaNetworkTypeE
    {
        NONE = 0, EMB, DEEM
    }

    public enum EnaEmbedTopologyE
    {
        A = 0, B, C
    }

    public enum EnaDeEmbeddingFormatE
    {
        AUTO = 0, MA, DB, RI
    }


    public enum EnaPortMatchingTypeE
    {
        NONE = 0, SLPC, PCSL, PLSC, SCPL, PLPC, USER
    }

    public enum EnaSingleEndedFrequencyParamE
    {
        S11 = 0,
        S21,
        S31,
        S41,
        S12,
        S22,
        S32,
        S42,
        S13,
        S23,
        S33,
        S43,
        S14,
        S24,
        S34,
        S44
    }



    /// <summary>
    /// The numbers 0 to 3 are written out, but they equal the default numbering in this order.
    /// </summary>
    public enum EnaBalanceDeviceE
    {
        SBALanced=0,
        BBALanced=1,
        SSBanced=2,
        BALanced=3
    }

   

    public enum EnaAutoPortExtensionConfigE
    {
        CSPN =0,
        AMKR,
        UPN
    }
    public enum EnaAutoPortExtensionMeasE
    {
        OPEN = 0, SHORt
    }





    /// <summary>
    /// Factory that produces a VFAgE50xx each time it is asked through the VFComponent
    /// CreateInstance override.
    /// </summary>
    public class VFInstanceCreator : VFComponent
    {

        /// <summary>
        /// Creates a new VFAgE50xx and calls OnCreate on it through the IVFComponentClass interface
        /// before returning it. Callers therefore always receive an instance that has already been
        /// through OnCreate, and each call yields a separate object.
        /// </summary>
        public override IVFComponentClass CreateInstance()
        {
            VFAgE50xx tmpInstance = new VFAgE50xx();
            ((IVFComponentClass)tmpInstance).OnCreate();
            return tmpInstance;
        }
    }

}

/*
 * Defines the connection points and descriptions that each BERT drawing group exposes. It supplies
 * default description texts built from BertDescription and a helper that terminates unused
 * connectors. BertGroupFactory picks the concrete group from the configured data generator type:
 * both M8020A and M8040A map to M8000AGroup, and any other type throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public abstract class BertGroup : Group, ISmaDataReceiver, ISmaDataTransmitter
    {
        #region Abstract Properties and Methods

        public abstract SmaDifferentialPair DataOutputs { get; }
        public abstract SmaDifferentialPair DataInputs { get; }
        public abstract SmaDifferentialPair TriggerOutputs { get; }

        public abstract VFConnectionPoint FirstTriggerInput { get; }
        public abstract VFConnectionPoint RefClkInput { get; }
        public abstract VFConnectionPoint RefClkOutput { get; }
        public abstract VFConnectionPoint CtrlAOutput { get; }

        public abstract string BertDescription { get; }
        public abstract string TriggerInputDescription { get; }
        public abstract string RefClkInputDescription { get; }

        public abstract List<VFConnectionPoint> UnterminatedConnectors { get; }

        #endregion


        #region Overridable Properties

        public virtual string DataOutputsDescription
        {
            get
            {
                // For example, a BertDescription of "X" yields "X Data Outputs"; the two
                // properties below follow the same pattern.
                return BertDescription + " Data Outputs";
            }
        }

        public virtual string DataInputsDescription
        {
            get
            {
                return BertDescription + " Data Inputs";
            }
        }

        public virtual string CtrlAOutputDescription
        {
            get
            {
                return BertDescription + " Ctrl A Output";
            }
        }

        public virtual string TriggerOutputsDescription
        {
            get
            {
                // Empty by default; GeneratorGroup and its subclass override it.
                return "";
            }
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// Adds one termination for each non-null point from UnterminatedConnectors and skips null
        /// entries. Each call adds a new set of terminations, so it belongs once per layout.
        /// </summary>
        protected void PlaceTerminations()
        {
            foreach (VFConnectionPoint term in UnterminatedConnectors)
            {
                if (term != null)
                    m_DrawingObjects.Add(Termination.CreateConnectedAt(term));
            }
        }

        #endregion
    }


    public abstract class BertGroupFactory
    {
        #region Static Methods

        public static BertGroup Get(PCIeConnectionConfiguration config)
        {
            switch (config.DataGeneratorType)
            {
                case DataGeneratorE.JBERT_M8020A:
                case DataGeneratorE.JBERT_M8040A:
                    return new M8000AGroup(config);

                default:
                    // The exception message is only the generator type's name.
                    throw new NotSupportedException(string.Format("{0}", config.DataGeneratorType));
            }
        }

        #endregion
    }
}

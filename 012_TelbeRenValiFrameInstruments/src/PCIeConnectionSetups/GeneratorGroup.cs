/*
 * Wraps the BERT group chosen by BertGroupFactory and forwards nearly every connection point and
 * description to it. The group can therefore stand wherever a BertGroup is expected, while
 * subclasses add instruments around it. The constructor adds the wrapped group to this group's
 * drawing objects. PlaceElements lays it out and adopts its final bounds. AddConnections lets it
 * add its connections and then copies its connection instructions into this group's description
 * builder. Only TriggerOutputsDescription is composed here rather than forwarded.
 */
using System.Collections.Generic;

using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class GeneratorGroup : BertGroup
    {
        /// <summary>
        /// Protected so that subclasses can position and wire other instruments against the wrapped
        /// group.
        /// </summary>
        protected BertGroup m_BertGroup;

        public GeneratorGroup(PCIeConnectionConfiguration config)
        {
            m_BertGroup = BertGroupFactory.Get(config);
            m_DrawingObjects.Add(m_BertGroup);
        }

        public override void PlaceElements()
        {
            m_BertGroup.PlaceElements();
            // The bounds are read after the inner layout, so this group takes the size and
            // position the wrapped group ends up with.
            SetBounds(m_BertGroup.FinalBounds);
        }

        public override void AddConnections()
        {
            m_BertGroup.AddConnections();
            // The instructions are read only after the inner AddConnections call has run.
            m_DescriptionBuilder.Append(m_BertGroup.ConnectionInstructions);
        }

        public override SmaDifferentialPair DataOutputs
        {
            get
            {
                return m_BertGroup.DataOutputs;
            }
        }

        public override SmaDifferentialPair DataInputs
        {
            get
            {
                return m_BertGroup.DataInputs;
            }
        }

        public override SmaDifferentialPair TriggerOutputs
        {
            get
            {
                return m_BertGroup.TriggerOutputs;
            }
        }

        public override VFConnectionPoint FirstTriggerInput
        {
            get
            {
                return m_BertGroup.FirstTriggerInput;
            }
        }

        public override VFConnectionPoint RefClkInput
        {
            get
            {
                return m_BertGroup.RefClkInput;
            }
        }

        public override VFConnectionPoint RefClkOutput
        {
            get
            {
                return m_BertGroup.RefClkOutput;
            }
        }

        public override VFConnectionPoint CtrlAOutput
        {
            get
            {
                return m_BertGroup.CtrlAOutput;
            }
        }

        public override string BertDescription
        {
            get
            {
                return m_BertGroup.BertDescription;
            }
        }

        public override string DataOutputsDescription
        {
            get
            {
                return m_BertGroup.DataOutputsDescription;
            }
        }

        public override string DataInputsDescription
        {
            get
            {
                return m_BertGroup.DataInputsDescription;
            }
        }

        public override string CtrlAOutputDescription
        {
            get
            {
                return m_BertGroup.CtrlAOutputDescription;
            }
        }

        public override string TriggerInputDescription
        {
            get
            {
                return m_BertGroup.TriggerInputDescription;
            }
        }

        public override string TriggerOutputsDescription
        {
            get
            {
                // For example, a BertDescription of "B" gives "TRIG OUT and TRIG OUT BAR of the
                // B".
                return "TRIG OUT and TRIG OUT BAR of the " + m_BertGroup.BertDescription;
            }
        }

        public override string RefClkInputDescription
        {
            get
            {
                return m_BertGroup.RefClkInputDescription;
            }
        }

        public override List<VFConnectionPoint> UnterminatedConnectors
        {
            get
            {
                // Returns the inner group's list object itself, not a new list.
                return m_BertGroup.UnterminatedConnectors;
            }
        }
    }
}

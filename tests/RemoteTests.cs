/*
 * Checks that VFDialogInformation.DialogResult is the wrapped form's DialogResult: a value set on
 * either side is seen through the other.
 */
using System.Windows.Forms;
using TelbeRen.ValiFrame.ValiFrameRemote;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class RemoteTests
    {
        [Fact]
        public void DialogResultIsTheFormsResult()
        {
            using (Form form = new Form())
            {
                VFDialogInformation info = new VFDialogInformation { Dialog = form, DialogType = VFDialogE.UserDecisionDialog };
                info.DialogResult = DialogResult.Yes;
                Assert.Equal(DialogResult.Yes, form.DialogResult);
                form.DialogResult = DialogResult.No;
                Assert.Equal(DialogResult.No, info.DialogResult);
            }
        }
    }
}

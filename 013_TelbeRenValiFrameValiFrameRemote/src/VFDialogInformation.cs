/*
 * Event data describing a dialog to show, with its type, text, image, buttons and parameters,
 * whose result is read and written through the attached form.
 */
using System;
using System.Drawing;

using System.IO.Pipes;
using System.Windows.Forms;


using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame;

namespace TelbeRen.ValiFrame.ValiFrameRemote
{
    public class VFDialogInformation:EventArgs
    {
        public VFDialogE DialogType;
        public Bitmap DialogImageData;

        /// <summary>
        /// Stores nothing itself: reads and writes go straight to Dialog, so Dialog must be
        /// assigned first or a NullReferenceException is thrown.
        /// </summary>
        public System.Windows.Forms.DialogResult DialogResult
        {
            get
            {
                return Dialog.DialogResult;
            }
            set
            {
                Dialog.DialogResult = value;
            }
        }
        public string DialogText = "";
        [Obsolete("It is recommended to use DialogImageData instead", false)]
        public string DialogImage = "";
        public MessageBoxButtons Buttons;
        public DialogResult DefaultDialogResult = DialogResult.OK;
        /// <summary>
        /// One "Ok" caption by default, matching Buttons' default value MessageBoxButtons.OK and
        /// DefaultDialogResult.
        /// </summary>
        public string[] ButtonText = new string[]{"Ok"};
        public string InputText = "";

        public Form Dialog;
        public VFValue[] Parameters;
    }
}

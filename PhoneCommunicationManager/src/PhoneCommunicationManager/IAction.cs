/*
 * Declares Load and Save, each run on a BackgroundWorker with its DoWorkEventArgs and returning an
 * Int32.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Logging;
namespace PhoneCommunicationManager
{
    public interface IAction
    {
        Int32 Load(BackgroundWorker worker, DoWorkEventArgs e);
        Int32 Save(BackgroundWorker worker, DoWorkEventArgs e);
    }
}

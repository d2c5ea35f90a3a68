/*
 * Declares Load and Save for a named file, each run on a BackgroundWorker with its DoWorkEventArgs
 * and returning a Boolean.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Logging;
namespace PhoneCommunicationManager
{
    internal interface ICsv
    {
        Boolean Load(String fileName, BackgroundWorker worker, DoWorkEventArgs e);
        Boolean Save(String fileName, BackgroundWorker worker, DoWorkEventArgs e);
    }
}

/*
 * Worker contract that is initialised with a data range, started and cancelled, and signals
 * completion through OnFinish.
 */
namespace WSBSync
{
    using System;

    public interface DECom
    {
        void Cancel(System.ComponentModel.CancelEventArgs e);
        void OnInit(XDataRangeItem curDr);
        void OnStart();

        event EventHandler OnFinish;
    }
}

/*
 * Holds completion and fatal-error callbacks for an update running on a worker thread, and can
 * cancel that thread. Cancelling is skipped when no worker exists or when the _dontAbort flag is
 * set.
 */
using System;
using System.Threading;
using Torritix.Asimov.Logger;
using Torritix.Asimov.UserSettings.Configuration;

namespace Torritix.DU.Extensions
{
    public class InventoryComponentUpdate
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(InventoryComponentUpdate));

        private InternalUpdateCompletedCallback _completedCallback;
        private InternalUpdateFatalErrorCallback _fatalErrorCallback;
        private Thread _worker;
        private bool _dontAbort;
        string _icDestinationPath = String.Empty;

        public InventoryComponentUpdate(InternalUpdateCompletedCallback completedCallback, 
                                        InternalUpdateFatalErrorCallback errorCallback)
        {
            _completedCallback = completedCallback;
            _fatalErrorCallback = errorCallback;
        }

        public bool TryCancel()
        {
            bool cancelled = false;

            // Returns true only when Abort returns without an exception. An exception is logged at
            // Info level and gives false.
            if (!_dontAbort && _worker != null)
            {
                try
                { 
                    _worker.Abort();
                    cancelled = true;
                }
                catch (Exception x)
                {
                    _logger.Info("Exception Occurred", x);
                }
            }

            return cancelled;
        }
    }
}

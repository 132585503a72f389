// Stand-in for the Asimov BitLocker utilities: this machine has no BitLocker device, so none is reported.
namespace Torritix.Asimov.Utilities
{
    /// <summary>
    /// BitLocker state of the OS volumes.
    /// </summary>
    public static class BitLocker
    {
        /// <summary>Whether a BitLocker operation runs on an OS volume: never here.</summary>
        public static bool IsBitLockerOperationInProgress()
        {
            return false;
        }

        /// <summary>Whether BitLocker is on for an OS volume: never here.</summary>
        public static bool IsBitLockerEnabled()
        {
            return false;
        }
    }

    /// <summary>
    /// Called when the BitLocker state changes.
    /// </summary>
    public delegate void OnBitLockerStatusChangedEventHandler();

    /// <summary>
    /// Watches the BitLocker state; with no BitLocker device the state never changes.
    /// </summary>
    public class BitLockerStatusWatcher
    {
        private readonly OnBitLockerStatusChangedEventHandler _handler;

        /// <summary>Creates the watcher for the handler.</summary>
        public BitLockerStatusWatcher(OnBitLockerStatusChangedEventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>Starts watching from the given state.</summary>
        public void StartWatcher(bool isOperationInProgress, bool isEnabled)
        {
        }

        /// <summary>Stops watching.</summary>
        public void StopWatcher()
        {
        }

        /// <summary>Releases the watcher.</summary>
        public void Dispose()
        {
            StopWatcher();
        }
    }
}

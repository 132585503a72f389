/*
 * Mutable record of an internal update check: its type, whether an update is available or
 * completed, and the local and update versions. The version setters turn null into an empty
 * string, so both versions never read as null.
 */
using Torritix.GUI.Core.Constants;

namespace Torritix.DU.Extensions
{
    public class InternalUpdateResults
    {
        private InternalUpdateTypes _internalUpdateType;
        private bool _isUpdateAvailable;
        private bool _isUpdateCompleted;
        private string _localVersion = string.Empty;
        private string _updateVersion = string.Empty;

        public InternalUpdateTypes InternalUpdateType
        {
            get { return _internalUpdateType; }
            set { _internalUpdateType = value; }
        }

        public bool IsUpdateAvailable
        {
            get { return _isUpdateAvailable; }
            set { _isUpdateAvailable = value; }
        }

        public bool IsUpdateCompleted
        {
            get { return _isUpdateCompleted; }
            set { _isUpdateCompleted = value; }
        }

        public string LocalVersion
        {
            get { return _localVersion; }
            set { _localVersion = value ?? string.Empty; }
        }

        public string UpdateVersion
        {
            get { return _updateVersion; }
            set { _updateVersion = value ?? string.Empty; }
        }
    }
}

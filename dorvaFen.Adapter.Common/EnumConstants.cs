/*
 * Holds fixed string constants naming the adapter's program-data folders, an upgrade backup
 * folder, the Windows service names and the adapter service's configuration file name.
 */
namespace dorvaFen.Adapter.Common
{
    public class EnumConstants
    {
		#region Service name constants
		public const string ADAPTER_PROGDATA_FOLDER = "dorvaFenAdapter";
        public const string UPDATER_PROGDATA_FOLDER = "Updater";
        /// <summary>
        /// An absolute path on the C drive ending in a backslash, unlike the bare folder names
        /// above.
        /// </summary>
        public const string FC_UPGRADE_BACKUP_FOLDER = @"C:\Dorvafen\upgradebk\";

        public const string DORVAFEN_SERVICE_NAME_ADAPTER = "Dorvafen Standard Adapter Service";
        public const string DORVAFEN_SERVICE_NAME_MANAGER = "dorvaFen Management Service";
        public const string DORVAFEN_SERVICE_NAME_STORED_FORWARD = "Dorvafen Standard Adapter Store & Forward Service";
        /// <summary>
        /// Differs from the store-and-forward name above only in writing "and" for "&amp;".
        /// </summary>
        public const string DORVAFEN_SERVICE_NAME_STORED_FORWARD_OLD = "Dorvafen Standard Adapter Store and Forward Service";


		#endregion

		#region Service exe configuration file name constants
		public const string DORVAFEN_SERVICE_CONFIG_FILE = "Dorvafen.DrabeNoAdapter.StandardAdapter.exe.config";
		#endregion
    }
}

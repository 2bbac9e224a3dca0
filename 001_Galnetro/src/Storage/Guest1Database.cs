/*
 * Lazily created singleton that keeps guest registration details in a SQLite table through a
 * generic repository. Check-in ids, station data, the chosen environment and a check-out warning
 * are kept as strings in Xamarin.Essentials SecureStorage. InitializeAsync creates the table if it
 * is not mapped yet, then loads or defaults the environment, then runs the base initialization.
 * Init only blocks and waits for that initialization to finish. Check-ins use two key sets: a
 * numeric id with a Guid station, or string hash ids. Both sets share the station-name key, and
 * ClearRestaurantCheckIn removes all five keys.
 */
using Galnetro.Model;
using Newtonsoft.Json;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Core.Storage;
using SQLite;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Galnetro.Storage
{
    public class Guest1Database : AsyncAppDatabase
    {
        #region Fields
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Marked volatile so that a thread taking the unlocked path in Instance sees the instance
        /// only after it was assigned inside the lock.
        /// </summary>
        private static volatile Guest1Database _instance;

        /// <summary>
        /// Will be used for storing restaurant checkin
        /// </summary>
        private enum EnLocalStorageKeys
        {
            /// <summary>
            /// Id of restaurant check in
            /// </summary>
            CheckIn,

            /// <summary>
            /// Id of station check in
            /// </summary>
            CheckInStation,

            /// <summary>
            /// Name of station check in
            /// </summary>
            CheckInStationName,

            /// <summary>
            /// Key for the string check-in id written by the hash-id overload of
            /// SetRestaurantCheckInInfoAsync.
            /// </summary>
            CheckInHashId,

            /// <summary>
            /// Key for the station hash id. GetCheckInRestaurantInfoAsync reads it next to the Guid
            /// station key.
            /// </summary>
            CheckInStationHashId,

            /// <summary>
            /// Check out warning
            /// </summary>
            GuestWarning
        }
        #endregion

        #region Propeties
        /// <summary>
        /// Instance
        /// </summary>
        public static Guest1Database Instance
        {
            get
            {
                // Fast path: once created, the instance is returned without taking the lock.
                if (_instance != null)
                {
                    return _instance;
                }

                lock (SyncRoot)
                {
                    // Checked again inside the lock, so two threads that both passed the first
                    // check create only one instance.
                    if (_instance == null)
                    {
                        _instance = new Guest1Database();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Store to save reservation details for guests
        /// </summary>
        private AsyncGenericRepository<GuestRegistrationDetails> RegistrationDetailsStore { get; set; }

        /// <summary>
        /// Environment
        /// </summary>
        public EnEnvironment Environment { get; private set; }
        #endregion

        /// <summary>
        /// Passes the database name to the base class. Being private, it can only be reached
        /// through Instance.
        /// </summary>
        private Guest1Database() : base("Guest1Database")
        {

        }

        #region Overrides
        /// <summary>
        /// Make sure database is initialized
        /// </summary>
        protected override async Task InitializeAsync()
        {
            // Repeated calls return at once after the first successful initialization.
            if (IsInitialized)
            {
                return;
            }

            try
            {
                // The table and its repository are created together, and only when no table
                // mapping for GuestRegistrationDetails exists yet.
                if (Database.TableMappings.All(m => m.MappedType.Name != nameof(GuestRegistrationDetails)))
                {
                    await Database.CreateTableAsync(typeof(GuestRegistrationDetails)).ConfigureAwait(false);
                    RegistrationDetailsStore = new AsyncGenericRepository<GuestRegistrationDetails>(Database);
                }

                await InitEnvironment();
            }
            catch (Exception e)
            {
                // Failures in table creation or environment loading are logged and not rethrown,
                // so base.InitializeAsync below still runs.
                ExceptionHandler.Log(e);
            }

            await base.InitializeAsync();
        }
        #endregion

        #region Environment

        /// <summary>
        /// Set environment
        /// </summary>
        private async Task InitEnvironment()
        {
            // The enum type name itself serves as the storage key, matching SetEnvironment.
            var savedEnvironment = await SecureStorage.GetAsync(nameof(EnEnvironment));

            // A missing or unparsable value such as "Foo" falls to the default branch.
            // Enum.TryParse also accepts numeric strings such as "7", even when no member has that
            // value.
            if (!string.IsNullOrEmpty(savedEnvironment) && Enum.TryParse(savedEnvironment, out EnEnvironment environment))
            {
                // take saved environment
                Environment = environment;
            }
            else
            {
                // set default environment
                Environment = EnEnvironment.Production;
                // The default is written back, so the next start reads Production from storage
                // instead of defaulting again.
                await SetEnvironment(Environment);
            }
        }

        /// <summary>
        /// Set environment
        /// </summary>
        public async Task SetEnvironment(EnEnvironment environment)
        {
            this.Environment = environment;
            // Stored as the member name via ToString, which InitEnvironment parses back with
            // Enum.TryParse.
            await SecureStorage.SetAsync(nameof(EnEnvironment), environment.ToString());
        }
        #endregion

        #region LocalStorage
        /// <summary>
        /// Returns the numeric check-in id, or null when the key is missing, empty or not a valid
        /// long, for example "abc" or a hash id.
        /// </summary>
        public async Task<long?> GetRestaurantCheckInIdAsync()
        {
            var storedCheckInId = await SecureStorage.GetAsync(EnLocalStorageKeys.CheckIn.ToString());

            if (string.IsNullOrEmpty(storedCheckInId))
            {
                return null;
            }

            if (long.TryParse(storedCheckInId, out var checkInId))
            {
                return checkInId;
            }

            return null;
        }

        /// <summary>
        /// Treats an empty stored value the same as a missing key and returns null.
        /// </summary>
        public async Task<string> GetRestaurantCheckInHashIdAsync()
        {
            var storedHashId = await SecureStorage.GetAsync(EnLocalStorageKeys.CheckInHashId.ToString());

            if (string.IsNullOrEmpty(storedHashId))
            {
                return null;
            }

            return storedHashId;
        }

        /// <summary>
        /// Get checkin station information
        /// </summary>
        public async Task<(Guid stationId, string stationHashId, string stationName)> GetCheckInRestaurantInfoAsync()
        {
            var storedStationId = await SecureStorage.GetAsync(EnLocalStorageKeys.CheckInStation.ToString());
            // The parse result is ignored. On a missing or malformed value, stationId stays
            // Guid.Empty.
            Guid.TryParse(storedStationId, out var stationId);

            var stationName = await SecureStorage.GetAsync(EnLocalStorageKeys.CheckInStationName.ToString());

            var stationHashId = await SecureStorage.GetAsync(EnLocalStorageKeys.CheckInStationHashId.ToString());

            // The empty tuple is returned only when both the Guid key and the hash key are empty.
            // After the hash-id overload alone, the result is (Guid.Empty, hash id, name):
            // stationId is empty but the other two fields are filled.
            if (string.IsNullOrEmpty(storedStationId) && string.IsNullOrEmpty(stationHashId))
            {
                return (Guid.Empty, string.Empty, string.Empty);
            }
            else
            {
                return (stationId,stationHashId, stationName);
            }
        }

        /// <summary>
        /// Set current restaurant check in
        /// </summary>
        public async Task SetRestaurantCheckInInfoAsync(long checkInId, Guid stationId, string stationName)
        {
            // This overload writes only the numeric id, the Guid station and the name, and leaves
            // the two hash-id keys as they are.
            await SecureStorage.SetAsync(EnLocalStorageKeys.CheckIn.ToString(), checkInId.ToString());
            await SecureStorage.SetAsync(EnLocalStorageKeys.CheckInStation.ToString(), stationId.ToString());
            await SecureStorage.SetAsync(EnLocalStorageKeys.CheckInStationName.ToString(), stationName);
        }

        public async Task SetRestaurantCheckInInfoAsync(string checkInHashId, string stationHashId, string stationName)
        {
            // This overload writes only the hash ids and the name, and leaves the numeric id and
            // Guid station keys as they are.
            await SecureStorage.SetAsync(EnLocalStorageKeys.CheckInHashId.ToString(), checkInHashId);
            await SecureStorage.SetAsync(EnLocalStorageKeys.CheckInStationHashId.ToString(), stationHashId);
            await SecureStorage.SetAsync(EnLocalStorageKeys.CheckInStationName.ToString(), stationName);
        }

        /// <summary>
        /// Clear restaurant checkin
        /// </summary>
        public void ClearRestaurantCheckIn()
        {
            // Removes every check-in key from both overloads, but keeps the environment and the
            // guest warning.
            SecureStorage.Remove(EnLocalStorageKeys.CheckIn.ToString());
            SecureStorage.Remove(EnLocalStorageKeys.CheckInStation.ToString());
            SecureStorage.Remove(EnLocalStorageKeys.CheckInStationHashId.ToString());
            SecureStorage.Remove(EnLocalStorageKeys.CheckInHashId.ToString());
            SecureStorage.Remove(EnLocalStorageKeys.CheckInStationName.ToString());
        }

        /// <summary>
        /// Save current check out warning
        /// </summary>
        public async Task SaveGuestWarningAsync(GuestWarning guestWarning)
        {
            var encoding = new System.Text.UTF8Encoding();
            // The warning is stored as JSON, then as UTF-8 bytes, then as Base64.
            // GetGuestWarningAsync undoes these steps in reverse order.
            var json = JsonConvert.SerializeObject(guestWarning);
            await SecureStorage.SetAsync(EnLocalStorageKeys.GuestWarning.ToString(), Convert.ToBase64String(encoding.GetBytes(json)));
        }

        /// <summary>
        /// Get current check out warning if any
        /// </summary>
        public async Task<GuestWarning> GetGuestWarningAsync()
        {
            var encoding = new System.Text.UTF8Encoding();

            var guestWarningString = await SecureStorage.GetAsync(EnLocalStorageKeys.GuestWarning.ToString());

            if (string.IsNullOrEmpty(guestWarningString))
            {
                return null;
            }

            // Base64 decode, then UTF-8 decode, then JSON deserialize. A stored value that is not
            // valid Base64 makes Convert.FromBase64String throw a FormatException.
            return JsonConvert.DeserializeObject<GuestWarning>(encoding.GetString(Convert.FromBase64String(guestWarningString)));
        }

        /// <summary>
        /// Clear local storage
        /// </summary>
        public void ClearLocalStorage()
        {
            // RemoveAll deletes every SecureStorage entry of the app, not only the keys above.
            // That includes the environment key, so the next InitEnvironment falls back to
            // Production, and the push warning flag kept by PushPermissionService.
            SecureStorage.RemoveAll();
        }
        #endregion Secure Storage

        #region GuestRegistrationDetails
        /// <summary>
        /// Get guest registration details
        /// </summary>
        public async Task<GuestRegistrationDetails> GetGuestRegistrationDetailsAsync()
        {
            // Returns the first stored row, or null when the table is empty.
            return (await RegistrationDetailsStore.GetAsync()).FirstOrDefault();
        }

        /// <summary>
        /// Save guest registration details
        /// </summary>
        public async Task SaveGuestRegistrationDetailsAsync(GuestRegistrationDetails details)
        {
            await RegistrationDetailsStore.SaveAsync(details);
        }

        /// <summary>
        /// Delete guest details
        /// </summary>
        public async Task DeleteGuestRegistrationDetailsAsync()
        {
            await RegistrationDetailsStore.DeleteAllAsync();
        }
        #endregion GuestRegistrationDetails

        /// <summary>
        /// Blocks the calling thread, polling IsInitialized every 50 ms. It does not start
        /// initialization itself. After more than 5 seconds it logs a failure and returns, and
        /// IsInitialized may still be false.
        /// </summary>
        public void Init()
        {
            var start = DateTime.Now;
            while (!IsInitialized)
            {
                System.Threading.Thread.Sleep(50);

                if (DateTime.Now.Subtract(start).TotalSeconds > 5)
                {
                    ExceptionHandler.Log(new Exception("Initialize database failed."), false);
                    break;
                }
            }
        }
    }
}
